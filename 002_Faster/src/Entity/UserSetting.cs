namespace Faster.Entity
{
    public class UserSetting
    {
    }
}
