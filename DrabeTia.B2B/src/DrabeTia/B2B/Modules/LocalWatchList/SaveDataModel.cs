/*
 * Defines the XML form of the local watchlist and the file read and write around it. Security
 * objects are not serialized directly. Before saving they become SecurityItem pairs of code and
 * market strings, and after loading they are rebuilt from those pairs. The two lists are therefore
 * brought in line only at those two points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.B2B.Modules.LocalWatchList
{
    [Serializable, XmlRoot("LocalStockInfo")]
    public class SerializableWachlist
    {
        public void BeforSerializePrepare()
        {
            this.SecuritiesCacheMedium = this.Securities.Select(s => new SecurityItem
                                                                {
                                                                Code = (s.Code).ToString(),
                                                                Market = (s.Market).ToString()
                                                                }).ToList();
        }

        public void AfterDeserializeInitialize()
        {
            // This replaces Securities with objects rebuilt from the loaded items, passing market
            // first and then code.
            this.Securities = this.SecuritiesCacheMedium.Select(s => new Security(s.Market, s.Code)).ToList();
        }

        public static WachlistDeserializeResult DeserializeFromFile(string filePath)
        {
            // There is no try block here, so anything thrown by the read or the rebuild reaches
            // the caller; LocalWatchList catches it.
            var result = new WachlistDeserializeResult();
            // The as cast also gives null when the file holds another type, which leaves IsSuccess
            // false.
            var cacheInfo = Utilities.DeserializeWithXML(typeof(SerializableWachlist), filePath) as SerializableWachlist;

            if (cacheInfo != null)
            {
                cacheInfo.AfterDeserializeInitialize();
                result.IsSuccess = true;
                result.DataResult = cacheInfo;
            }

            return result;
        }

        public static bool SerializeToFile(SerializableWachlist watchlist, string filePath)
        {
            try
            {
                // This changes the passed object by refilling SecuritiesCacheMedium, which the
                // serializer writes in place of Securities.
                watchlist.BeforSerializePrepare();
                Utilities.SerializeWithXML(typeof(SerializableWachlist), watchlist, filePath);
            }
            catch (Exception ex)
            {
                // Errors here are logged and reported by returning false rather than thrown.
                Logger.Error(ex.ToString(), true);
                return false;
            }

            return true;
        }

        public class WachlistDeserializeResult
        {
            public bool IsSuccess { get; set; } = false;
            /// <summary>
            /// DataResult starts as an empty instance, so it is not null even when loading fails.
            /// </summary>
            public SerializableWachlist DataResult { get; set; } = new SerializableWachlist();
        }

        [XmlArray("OrgSecurities")]
        public List<SecurityItem> SecuritiesCacheMedium { get; set; } = new List<SecurityItem>();

        [XmlElement("OrgVersion")]
        public long Version { get; set; } = Constants.DEFAULT_STOCKS_VERSION;

        [XmlIgnore]
        public List<Security> Securities { get; set; } = new List<Security>();
    }

    public struct SecurityItem
    {
        public string Code { get; set; }
        public string Market { get; set; }
    }
}
