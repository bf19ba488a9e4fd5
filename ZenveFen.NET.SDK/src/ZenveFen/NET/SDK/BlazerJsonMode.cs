/*
 * The JSON shapes exchanged with the web trade page: arguments the page passes to the Blazer.* and
 * Quote.* bridge calls, and the notices the host pushes into it (OnHostNotification).
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenveFen.NET.SDK
{
    public abstract class BlazerJsonModeBase<T>
    {
        public string SerializerToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>The page passes its arguments as a JSON array; malformed text throws.</summary>
        public static T[] DeserializeArrayFromJson(string json)
        {
            return JsonConvert.DeserializeObject<T[]>(json);
        }
    }

    public static class BlazerJsonExtensions
    {
        public static string SerializerArrayToJson<T>(this IEnumerable<T> items)
        {
            return JsonConvert.SerializeObject(items);
        }
    }

    /// <summary>Keys the page stores through Blazer.set and reads through Blazer.get / Blazer.auth.</summary>
    public enum TransferDataType
    {
        hallToken,
        EventClosed
    }

    public class TransferData : BlazerJsonModeBase<TransferData>
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public enum PremissionEnum
    {
        Allow
    }

    public class PremissionData : BlazerJsonModeBase<PremissionData>
    {
        public PremissionEnum CN { get; set; }

        public PremissionEnum HK { get; set; }

        public PremissionEnum US { get; set; }
    }

    public class SetWindowInfoMode : BlazerJsonModeBase<SetWindowInfoMode>
    {
        public string Title { get; set; }

        public bool Topmost { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class SelfSecurityMode : BlazerJsonModeBase<SelfSecurityMode>
    {
        public string Market { get; set; }

        public string Code { get; set; }
    }

    public class SwitchSecurityMode : BlazerJsonModeBase<SwitchSecurityMode>
    {
        public string Market { get; set; }

        public string Code { get; set; }
    }

    public enum HostNoticationType
    {
        OnClosing,
        SelfStockChanged,
        NotificationChanged
    }

    public class NotificationData
    {
        public string Code { get; set; }

        public string Market { get; set; }
    }

    public class HostNotificationData : BlazerJsonModeBase<HostNotificationData>
    {
        public ulong InstanceId { get; set; }

        public HostNoticationType Type { get; set; }

        public object Data { get; set; }
    }
}
