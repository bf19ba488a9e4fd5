namespace DrabeTia.Glue
{
    /// <summary>
    /// 返回纬度
    /// </summary>
    public struct ServerAddressSpeedMode
    {
        public ServerAddressState State { get; set; }

        public ulong Speed { get; set; }

        /// <summary>
        /// 返回状态
        /// </summary>
        public enum ServerAddressState
        {
            /// <summary>
            /// 节点无响应
            /// </summary>
            NOT_RESPONDING,
            /// <summary>
            /// 快速节点
            /// </summary>
            FAST,
            /// <summary>
            /// 平凡节点
            /// </summary>
            NORMAL,
            /// <summary>
            /// 慢节点
            /// </summary>
            SLOW,
            /// <summary>
            /// 正在测试此节点的速度
            /// </summary>
            TEST_SPEED
        }
    }
}
