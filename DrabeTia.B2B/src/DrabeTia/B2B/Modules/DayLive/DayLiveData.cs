/*
 * Holds one day's record of which device and account logins have already been counted, storing
 * every identifier only as an MD5 hex hash. DayLiveData groups a single market entry and two lists
 * of histories, compared by hashed MAC, day string and, for the account kinds, hashed account.
 * RemoveOtherDay drops anything not stamped with UserHistory.Today. Public parameterless
 * constructors and settable properties let XmlSerializer read and write the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DrabeTia.B2B.Modules.DayLive
{
    /// <summary>
    /// Root object written to and read from the XML cache file; each member starts as an empty
    /// instance or list.
    /// </summary>
    public class DayLiveData
    {
        public UserHistory Market { get; set; } = new UserHistory();
        public List<LoginUserHistory> MarketAndTrades { get; set; } = new List<LoginUserHistory>();
        public List<TradeUserHistory> Trades { get; set; } = new List<TradeUserHistory>();

        public DayLiveData()
        {

        }

        /// <summary>
        /// Called after loading the cache: the Market entry is reset to an empty history when its
        /// day differs, and the two lists keep only entries whose DayTime equals today's string.
        /// </summary>
        public void RemoveOtherDay()
        {
            string today = UserHistory.Today;
            if (!Market.IsSameDay(today))
                Market = new UserHistory();
            MarketAndTrades.RemoveAll(d => !d.IsSameDay(today));
            Trades.RemoveAll(d => !d.IsSameDay(today));
        }
    }

    public class UserHistory
    {
        [XmlElement("DayTime")]
        public string DayTime { get; set; }
        [XmlElement("HashMac")]
        public string HashMac { get; set; }

        /// <summary>
        /// Local date as a four-digit year, month and day joined by dashes; every day check
        /// elsewhere is plain string equality against this form.
        /// </summary>
        public static string Today
        {
            get { return System.DateTime.Now.ToString("yyyy-MM-dd"); }
        }
        public UserHistory()
        {

        }

        /// <summary>
        /// The MAC is kept only as its MD5 hash, so the raw address is neither held nor serialized.
        /// </summary>
        public UserHistory(string mac, string day)
        {
            DayTime = day;
            HashMac = EncodingOrEncryptionUtility.CalculateMD5(mac);
        }

        public bool IsSameDay(string yyyymmddStr) => DayTime == yyyymmddStr;

        /// <summary>
        /// Two histories match when hashed MAC and day string are equal; any UserHistory-derived
        /// object passes the type check here, so extra fields of subclasses are ignored on this
        /// side.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return this == null;

            if (!(obj is UserHistory))
                return false;
            UserHistory other = obj as UserHistory;
            return HashMac == other.HashMac && DayTime == other.DayTime;
        }

        /// <summary>
        /// Combines both field hashes by XOR; an instance without a HashMac hashes to zero.
        /// </summary>
        public override int GetHashCode()
        {
            if (HashMac == null)
                return 0;

            return HashMac.GetHashCode() ^ DayTime.GetHashCode();
        }
    }

    public class LoginUserHistory : UserHistory
    {
        [XmlElement("HashAccount")]
        public string HashAccount { get; set; }

        public LoginUserHistory() : base()
        {
        }

        /// <summary>
        /// Account and MAC are both hashed, giving one entry per account, device and day.
        /// </summary>
        public LoginUserHistory(string account, string mac, string day) : base(mac, day)
        {
            HashAccount = EncodingOrEncryptionUtility.CalculateMD5(account);
        }

        /// <summary>
        /// Requires the other object to be a LoginUserHistory and adds the hashed account to the
        /// base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return this == null;

            if (!(obj is LoginUserHistory))
                return false;
            LoginUserHistory other = obj as LoginUserHistory;
            return base.Equals(obj) && HashAccount == other.HashAccount;
        }

        public override int GetHashCode()
        {
            if (HashAccount == null)
                return 0;
            //向下扩展，调用基类. 
            return base.GetHashCode() ^ HashAccount.GetHashCode();
        }
    }

    public class TradeUserHistory : UserHistory
    {
        public string HashAccount { get; set; }

        public TradeUserHistory() : base()
        {
        }

        /// <summary>
        /// Same hashing as LoginUserHistory, but kept in its own list so trade-only logins are
        /// tracked apart from combined ones.
        /// </summary>
        public TradeUserHistory(string account, string mac, string day) : base(mac, day)
        {
            HashAccount = EncodingOrEncryptionUtility.CalculateMD5(account);
        }

        /// <summary>
        /// Matches only another TradeUserHistory with equal hashed MAC, day and account.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj) && obj is TradeUserHistory && HashAccount == ((TradeUserHistory)obj).HashAccount;
        }

        public override int GetHashCode()
        {
            if (HashAccount == null)
                return 0;
            return base.GetHashCode();
        }
    }
}
