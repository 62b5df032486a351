namespace Faster.Entity
{
    public class GardenInfo
    {
    }
}
