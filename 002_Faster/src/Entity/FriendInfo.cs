namespace Faster.Entity
{
    public class FriendInfo
    {
    }
}
