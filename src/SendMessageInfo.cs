namespace lorlatro.AutoManager
{
   /// <summary>
   /// All members, channelId included, are strings with no defaults; nothing here checks which are
   /// required.
   /// </summary>
   public  class SendMessageInfo
    {

        /// <summary>
        /// 发送类型
        /// </summary>
        public string type { get; set; }


        /// <summary>
        /// 用户
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// 发送内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 通道ID
        /// </summary>
        public string channelId { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        public string templateId { get; set; }



    }
}
