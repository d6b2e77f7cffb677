namespace lorlatro.AutoManager
{
    /// <summary>
    /// Plain auto-properties with no column attributes; all start null.
    /// </summary>
    public class Bfv10WarnInfo
    {

        /// <summary>
        /// 系统ID
        /// </summary>
        public string sysid { get; set; }

        /// <summary>
        /// 报警标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 报警信息
        /// </summary>
        public string message { get; set; }
     

    }
}
