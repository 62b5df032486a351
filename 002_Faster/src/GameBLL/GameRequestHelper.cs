using Faster.Entity;

namespace Faster.GameBLL
{
    /// <summary>
    /// 游戏接口访问类
    /// </summary>
    public class RequestHelper
    {
    }

    /// <summary>
    /// 工具类
    /// </summary>
    public class Utility
    {
    }

    /// <summary>
    /// 时间类
    /// </summary>
    public class TimeHelper
    {
    }
}
