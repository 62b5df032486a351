namespace Faster.Entity
{
    public class PropsInfo
    {
    }
}
