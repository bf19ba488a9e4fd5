namespace CSharpGMS
{
    /// <summary>
    /// logger抽象，用于GMS相关日志的输出,我们的业务可以实现该接口进行相关日志持久化操作
    /// </summary>
    public interface ILoggerHandler
    {
        /// <summary>
        /// 收到日志的时候 进行相关日志输出 【必须实现】
        /// </summary>
        /// <param name="logContent">日志内容</param>
        void OnOutput(string logContent);
        /// <summary>
        /// 日志等级，用于关心GMS 关键信息 [自己内部不需要用，可以读的时候 自动进行处理]
        /// </summary>
        GmsLoggerLevel Level { set; get; }
    }
}
