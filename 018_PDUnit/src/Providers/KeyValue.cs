namespace PDUnit.Providers
{
    /// <summary>
    /// 键值对
    /// </summary>
    public class KeyValue
    {
        /// <summary>
        /// 键（尽量在3个字以下）
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 常量
        /// </summary>
        public class Keys
        {
            /// <summary>
            /// 下载任务等待超时时间，毫秒
            /// </summary>
            public const string TaskWaitTimeout = "TWT";
            /// <summary>
            /// 连接设备超时时间
            /// </summary>
            public const string BluetoothTimeout = "BTO";
            /// <summary>
            /// 连接设备的蓝牙名称
            /// </summary>
            public const string BluetoothDeviceName = "BDN";
            /// <summary>
            /// 上传的数据文件压缩
            /// </summary>
            public const string ZIP = "zip";
            /// <summary>
            /// 自动跳转任务指示条资料所需的时间
            /// </summary>
            public const string FixedTime = "FMT";
            /// <summary>
            /// 是否开启自动跳转任务指示条
            /// </summary>
            public const string FixedTimeDuration = "FMTD";
            /// <summary>
            /// 是否开启自动跳转
            /// </summary>
            public const string AutoJump = "AJ";
            /// <summary>
            /// 工厂编号
            /// </summary>
            public const string FactoryNo = "FN";
            /// <summary>
            /// 是否开启加密
            /// </summary>
            public const string Encrypt = "ENC";
            /// <summary>
            /// 启动时检查ftp
            /// </summary>
            public const string FTP = "FTP";
            /// <summary>
            /// FTP用户名
            /// </summary>
            public const string FTP_User = "FTPU";
            /// <summary>
            /// FTP密码
            /// </summary>
            public const string FTP_Pass = "FTPP";
            /// <summary>
            /// 客户端标识
            /// </summary>
            public const string Customer = "CST";
            /// <summary>
            /// 启动时检查远程数据上报地址
            /// </summary>
            public const string REST = "REST";
            /// <summary>
            /// 远程数据上报的用户标识
            /// </summary>
            public const string REST_User = "RESTU";
            /// <summary>
            /// 远程数据上报的密钥
            /// </summary>
            public const string REST_Pass = "RESTP";
            /// <summary>
            /// 自动跳转时不需要等待清空
            /// </summary>
            public const string AutoJumpOverClearence = "AJC";
        }
    }
}
