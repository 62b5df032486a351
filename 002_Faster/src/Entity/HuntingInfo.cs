namespace Faster.Entity
{
    public class HuntingInfo
    {
    }
}
