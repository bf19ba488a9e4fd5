/*
 * Holds one monitored request: an instance number, descriptive text fields, the request string,
 * and the response both as XML text and as a DataTable.
 */
using System.Data;

namespace DrabeTia.Glue
{
    public class MonitorData
    {
        public int InstanceId { get; set; }
        public string Type { get; set; }
        public string MarkName { get; set; }
        public string Status { get; set; }
        public string DataStyle { get; set; }
        public string DataSize { get; set; }
        public string Time { get; set; }
        public string ResponseXml { get; set; }
        public string RequestString { get; set; }
        public DataTable ResponseTable { get; set; }
    }
}
