using Avalonia.Media;
using System;
using System.Data;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 监控数据
    /// </summary>
    public class MonitorData
    {
        

        public int InstanceId { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// SecurityCode点分隔字符串
        /// </summary>
        public string MarkName { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 数据样式 如单一行情点请求数为Item,DataGird全市场单一行情点请求数为All
        /// </summary>
        public string DataStyle { get; set; }

        /// <summary>
        /// 响应大小
        /// </summary>
        public string DataSize { get; set; }

        /// <summary>
        /// 已运行时间
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// 响应数据
        /// </summary>
        public string ResponseXml { get; set; }

        /// <summary>
        /// 请求数据
        /// </summary>
        public string RequestString { get; set; }

        /// <summary>
        /// 响应表格数据
        /// </summary>
        public DataTable ResponseTable { get; set; }


    }

 }
