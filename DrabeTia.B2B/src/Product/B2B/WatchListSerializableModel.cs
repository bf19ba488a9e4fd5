/*
 * Holds the watch list in two forms: OrgSecurities and OrgVersion, which XmlSerializer writes to
 * and reads from the cache file, and Securities and Version, which are ignored by XML and rebuilt
 * from them. Set replaces the stored items and raises OrgVersion by one. It then calls Update,
 * which copies both into the runtime pair so they agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Privotec.Core;

namespace Product.B2B
{
    public struct SecurityItem
    {
        public string Code { get; set; }
        public string Market { get; set; }
    }

    [Serializable]
    [XmlRoot("LocalStockInfo")]
    public class WatchListSerializableModel
    {
        /// <summary>
        /// The constant is -1, so both versions start at 0, and a first Set makes OrgVersion 1.
        /// </summary>
        [XmlElement("OrgVersion")]
        public long OrgVersion { get; set; } = WatchList.Constants.DEFAULT_STOCKS_VERSION + 1;

        [XmlArray("OrgSecurities")]
        public List<SecurityItem> OrgSecurities { get; set; } = new List<SecurityItem>();


        [XmlIgnore]
        public long Version { get; set; } = WatchList.Constants.DEFAULT_STOCKS_VERSION + 1;

        [XmlIgnore]
        public List<Security> Securities { get; set; } = new List<Security>();

        private void Update()
        {
            Securities = OrgSecurities.Select(item => new Security(item.Market, item.Code)).ToList();
            Version = OrgVersion;
        }

        public List<Security> GetCacheSecurities()
        {
            // An empty stored list returns a fresh empty list and leaves Securities and Version
            // untouched.
            if (OrgSecurities.Any())
            {
                Update();
                return Securities;
            }
            else
            {
                return new List<Security>();
            }
        }

        public void Set(IEnumerable<Security> list)
        {
            OrgSecurities = list.Select(item => new SecurityItem()
            {
                Code = item.Code.ToString(),
                Market = item.Market.ToString()
            }).ToList();


            OrgVersion++;
            Update();
        }
    }
}
