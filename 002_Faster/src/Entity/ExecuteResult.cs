namespace Faster.Entity
{
    /// <summary>
    /// 执行结果
    /// </summary>
    public class ExecuteResult
    {
        /// <summary>
        /// 成功?
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 赚到的钱
        /// </summary>
        public int Money { get; set; }
        /// <summary>
        /// 得到的荣誉点
        /// </summary>
        public int Honor { get; set; }
        /// <summary>
        /// 得到的经验
        /// </summary>
        public int Experience { get; set; }
        /// <summary>
        /// 日志
        /// </summary>
        public string Log { get; set; }
        /// <summary>
        /// 升级了吗?
        /// </summary>
        public bool IsUp { get; set; }
        /// <summary>
        /// Planting
        /// </summary>
        public int Planting { get; set; }
        /// <summary>
        /// Hunting
        /// </summary>
        public int Hunting { get; set; }
        /// <summary>
        /// 任务类别
        /// </summary>
        public int Type { get; set; } = -1;
    }
}
