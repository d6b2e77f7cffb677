namespace lorlatro.AutoManager
{
    /// <summary>
    /// Adds TIMES as a plain field with no column attribute; it defaults to 0.
    /// </summary>
    public class BFV10_WARNING_LOGExtInfo : BFV10_WARNING_LOGInfo
    { 
        /// <summary>
        /// 已发送次数
        /// </summary>
        public int TIMES; 

        /// <summary>
        /// 初始化一个新的实体 BFV10_WARNING_LOGExtInfo
        /// </summary>
        public BFV10_WARNING_LOGExtInfo()
        { }
    }
}
