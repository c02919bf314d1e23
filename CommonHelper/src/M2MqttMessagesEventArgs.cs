using System;

namespace CommonHelper
{
    /// <summary>
    /// M2Mqtt消息接收
    /// </summary>
    public class M2MqttMessagesEventArgs : EventArgs
    {
        /// <summary>
        /// 收到消息内容
        /// </summary>
        public string Messages { get; }
        /// <summary>
        /// 收到消息的构造方法
        /// </summary>
        /// <param name="messages"></param>
        public M2MqttMessagesEventArgs(string messages)
        {
            // The text is stored as passed, so a null message stays null for event handlers.
            Messages = messages;
        }
    }
}
