/*
 * Holds tag records and user stock groups. A BlockStockItem keeps an ordered list of securities, a
 * Block built from its id and name, and two dirty flags. Every list or name edit sets these flags
 * and ResetChangeMark clears them, while PropertyChanged tells bound views to refresh. The
 * securities travel through JSON as the ListString text, and Clone copies the item the same way.
 * When SwitchRiseRate turns polling on, the group registers its codes with a remote index service;
 * a timer then re-queries the service and publishes the result as AverageRise.
 */
using Privotec.Core;

namespace DrabeTia.Glue
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Timers;


    using Newtonsoft.Json;

    #region 4.1.2具体数据结构

    public class TagMode
    {
        public DateTime Date { get; set; }

        public string Content { get; set; }
    }

    public class TagWithSecurityMode : TagMode
    {
        public string Security { get; set; }

        public string Name { get; set; }

        public string Mark { get; set; }
        
        public string Color { get; set; }
    }

    #endregion

    #region 4.2具体数据结构

    #region 4.2.1配置结构

    public class BlockConfig
    {
        public long Version { get; set; }

        public string SortStr { get; set; }

        public  List<BlockStockItem> Items { get; set; }

        /// <summary>
        /// Starts true, so a newly created config reports its list as changed.
        /// </summary>
        public bool IsListChanged { get; set; } = true;

        public List<int> RemovedIds { get; set; } = new();
    }

    #endregion

    #region 4.2.2Rest请求返回结构

    public class BlockStockItem : ICloneable, INotifyPropertyChanged
    {
        public class LightSecurity
        {
            public string Code { get; set; }

            public string Market { get; set; }
        }

        /// <summary>
        /// An empty XN marks the item as a self block, and only self blocks serialize their
        /// securities through ListString.
        /// </summary>
        public string XN { get; set; } = string.Empty;

        /// <summary>
        /// Set once Id is assigned. After that, a rename rebuilds Block and marks the name as
        /// changed.
        /// </summary>
        private bool isInitId;

        /// <summary>
        /// Incremented for each query so that every query URL differs.
        /// </summary>
        private int tempId;

        /// <summary>
        /// Whether rise polling is on; SwitchRiseRate reads and writes it under _timerSync.
        /// </summary>
        private bool _isCaculateRise;
        
        public long Version { get; set; }
        
        [JsonIgnore]
        public virtual bool IsSelfBlock => string.IsNullOrEmpty(XN);


        private string _name;

        public virtual string Name
        {
            get => _name;
            // Before Id is set, a rename only stores the name. Afterwards Block is replaced by a
            // new Block that keeps the old id, and IsNameChanged is set. PropertyChanged fires in
            // both cases.
            set
            {
                _name = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
                if (isInitId)
                {
                    _block = new Block(Block.id, _name);
                    IsNameChanged = true;
                }
            }
        }

        private int _id;

        public virtual int Id
        {
            get => _id;
            // Builds a Block only when none exists yet and a name is already present. If Name was
            // set first, the pair still produces a Block.
            init
            {
                _id = value;
                isInitId = true;
                if (Block == null && !string.IsNullOrEmpty(Name))
                {
                    Block = new Block(_id, _name);
                }
            }
        }

        /// <summary>
        /// The getter yields "[]" for non-self blocks. The setter ignores null or empty text; any
        /// other text replaces the whole list, so "[]" clears it.
        /// </summary>
        public virtual string ListString
        {
            get
            {
                List<LightSecurity> tmpList = new List<LightSecurity>();
                if (IsSelfBlock)
                {
                    _securityList.ForEach(t =>
                            tmpList.Add(new LightSecurity { Code = t.Code.ToString(), Market = t.Market.ToString() }));
                }
                return JsonConvert.SerializeObject(tmpList);
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var sdList = JsonConvert.DeserializeObject<List<LightSecurity>>(value);
                    _securityList.Clear();
                    sdList?.ForEach(t => _securityList.Add(new Security(t.Market, t.Code)));
                }
            }
        }

        private Block _block;

        [JsonIgnore]
        public virtual Block Block
        {
            get => _block;
            init => _block = value;
        }

        /// <summary>
        /// NaN means no value: no securities, no reply, an unknown index, or a total that is not positive.
        /// </summary>
        private double _averageRise = double.NaN;

        [JsonIgnore]
        public double AverageRise
        {
            get => _averageRise;
            private set
            {
                _averageRise = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AverageRise"));
            }
        }

        [JsonIgnore]
        public int Count => _securityList.Count;

        /// <summary>
        /// Securities and GetSecurityList hand out this same list, so changes made through them set
        /// no dirty flag and raise no Count notification.
        /// </summary>
        protected readonly List<Security> _securityList = new List<Security>();

        [JsonIgnore]
        public List<Security> Securities => _securityList;

        /// <summary>
        /// These setters are private, but JsonProperty still lets the flags round-trip, so Clone
        /// keeps them.
        /// </summary>
        [JsonProperty]
        public bool IsNameChanged { get; private set; }

        [JsonProperty]
        public bool IsSecuritiesChanged { get; private set; }

        [JsonIgnore]
        public bool IsChanged { get { return this.IsNameChanged || this.IsSecuritiesChanged; } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Block is assigned first, so the Id initializer finds it and does not rebuild it, and the
        /// rename is not marked because Id is not yet set.
        /// </summary>
        public BlockStockItem(string name, int blockId)
            : this()
        {
            this.Block = new Block(blockId, name);
            this.Name = name;
            this.Id = blockId;
            this.IsNameChanged = false;
        }

        public BlockStockItem(Block block, bool isNameChanged = false) : this()
        {
            this.Block = block;
            this.Name = block.name;
            this.Id = block.id;
            this.IsNameChanged = isNameChanged;
        }

        /// <summary>
        /// Every constructor chains here, so each item owns its own timer wired to CalculateRise,
        /// disabled until SwitchRiseRate enables it.
        /// </summary>
        public BlockStockItem()
        {
            _timer.Elapsed += (sender, e) =>
            {
                this.CalculateRise();
            };
            _timer.Enabled = false;
        }


        public virtual void AddSecurity(Security security, bool addToTop = false)
        {
            if (addToTop)
            {
                _securityList.Insert(0, security);
            }
            else
            {
                _securityList.Add(security);
            }
            this.IsSecuritiesChanged = true;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
        }

        /// <summary>
        /// With markUpChange false, securities load without flagging the group as edited; Count is
        /// notified either way.
        /// </summary>
        public virtual void AddSecurityRange(IEnumerable<Security> list, bool markUpChange = true)
        {
            _securityList.AddRange(list);
            if (markUpChange)
            {
                this.IsSecuritiesChanged = true;
            }

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
        }

        public virtual void RemoveSecurity(Security security)
        {
            _securityList.Remove(security);
            this.IsSecuritiesChanged = true;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
        }

        public virtual void RemoveAllSecurity()
        {
            _securityList.Clear();
            this.IsSecuritiesChanged = true;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
        }

        /// <summary>
        /// Does nothing when the security is absent. Count is unchanged, so no notification is
        /// raised.
        /// </summary>
        public virtual void ToTopSecurity(Security security)
        {
            if (_securityList.Contains(security))
            {
                _securityList.Remove(security);
                _securityList.Insert(0, security);
                this.IsSecuritiesChanged = true;
            }
        }

        /// <summary>
        /// moved is removed before target's index is read, so the index refers to the shorter list.
        /// Example: for [A,B,C] with target C, moved A and isBefore false, removing A gives [B,C],
        /// C sits at index 1, and inserting at 2 gives [B,C,A]. Returns false with no change if
        /// either security is missing.
        /// </summary>
        public virtual bool MoveSecurity(Security target, Security moved, bool isBefore)
        {
            if (_securityList.Contains(target) && _securityList.Contains(moved))
            {
                _securityList.Remove(moved);
                int index = _securityList.IndexOf(target);
                if (isBefore)
                {
                    _securityList.Insert(index, moved);
                }
                else
                {
                    _securityList.Insert(index + 1, moved);
                }

                this.IsSecuritiesChanged = true;
                return true;
            }
            return false;
        }

        public List<Security> GetSecurityList()
        {
            return _securityList;
        }

        public bool IsExist(string market, string code)
        {
            return _securityList.Any(t => t.Market.ToString().Equals(market)
                                          && t.Code.ToString().Equals(code));
        }

        /// <summary>
        /// Copies by JSON round trip. JsonIgnore members are not copied, and securities return only
        /// through ListString, so the copy of a non-self block has an empty list.
        /// </summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject<BlockStockItem>(JsonConvert.SerializeObject(this));
        }

        public T Clone<T>()
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// The lock lets only a real on/off change proceed; a repeated value returns at once.
        /// Turning polling on first registers the current codes under the "change" action, then
        /// calculates at once instead of waiting for the timer.
        /// </summary>
        public async Task SwitchRiseRate(bool isOpen)
        {
            lock (_timerSync)
            {
                if (isOpen == _isCaculateRise)
                {
                    return;
                }

                _isCaculateRise = isOpen;
            }

            _timer.Enabled = _isCaculateRise;
            if (isOpen)
            {
                await this.ActionSecuritiesToCustomTable("change");
                this.CalculateRise();
            }
        }

        public void ResetChangeMark()
        {
            this.IsSecuritiesChanged = false;
            this.IsNameChanged = false;
        }

        public void SetBlockChange()
        {
            this.IsNameChanged = true;
            this.IsSecuritiesChanged = true;
        }

        /// <summary>
        /// While enabled, fires every 8000 ms on a thread-pool thread.
        /// </summary>
        private readonly Timer _timer = new Timer
        {
            Interval = 8000,
        };

        private readonly object _timerSync = new object();

        /// <summary>
        /// Format slots: {0} user id, {1} index id, {2} market-grouped code list, {3} action.
        /// </summary>
        private readonly string _createUrl = "http://index-service.example/custom/?reqtype=1&action={3}&userid={0}&indexid={1}&codelist={2}";

        /// <summary>
        /// Format slots: {0} user id, {1} index id, {2} requested field list, {3} per-request
        /// counter.
        /// </summary>
        private readonly string _queryUrl = "http://index-service.example/custom/?reqtype=2&userid={0}&indexid={1}&version=0&datetime=0(0-0)&rettype=4&datatype={2}&temp={3}";

        private async Task CalculateRise()
        {
            // Also stops the timer when polling was switched off between ticks.
            if (!_isCaculateRise)
            {
                _timer.Enabled = false;
                return;
            }

            if (_securityList == null || _securityList.Count <= 0)
            {
                this.AverageRise = double.NaN;
                return;
            }

            // Needs a user token whose Info is a BaseAuth; otherwise the access or the cast
            // throws.
            string uid = DataCenter.Current.UserToken!.Info.UserID;
            string indexId = this.GetIndexId();
            string ret = await Globals.HttpGetStringAsync(string.Format(_queryUrl, uid, indexId, "1,6,10", ++tempId), false);
            if (string.IsNullOrEmpty(ret))
            {
                this.AverageRise = double.NaN;
                return;
            }
            // An unknown index is created from the current securities. That call starts a new
            // calculation when it finishes, while this pass reports NaN.
            if (ret.Contains("ud-index not found"))
            {
                await this.ActionSecuritiesToCustomTable("create");
                this.AverageRise = double.NaN;
            }
            else
            {
                // The reply is a header line of column names followed by a line of values. A reply
                // with fewer than two lines leaves AverageRise unchanged.
                string[] vipRetLines = ret.Split('\n');
                if (vipRetLines.Length > 1)
                {
                    var names = vipRetLines[0].Split(',');
                    var vals = vipRetLines[1].Split(',');
                    double totalRise = 0;
                    double totalPrice = 0;
                    // Pairs each header column except the last with the value at the same
                    // position. The values under "6" and "10" become totalRise and totalPrice, and
                    // text that cannot be parsed counts as 0.
                    for (int i = 0; i < (names.Length - 1) && i < vals.Length; i++)
                    {
                        var name = names[i];
                        var val = vals[i];
                        if (name.Equals("6"))
                        {
                            double.TryParse(val, out totalRise);
                        }
                        else if (name.Equals("10"))
                        {
                            double.TryParse(val, out totalPrice);
                        }
                    }

                    if (double.IsNaN(totalRise) || double.IsNaN(totalPrice) || totalRise <= 0)
                    {
                        this.AverageRise = double.NaN;
                    }
                    else
                    {
                        // Example: totalRise 20 and totalPrice 21 give (21 - 20) / 20 = 0.05.
                        this.AverageRise = (totalPrice - totalRise) / totalRise;
                    }
                }
            }
        }

        /// <summary>
        /// Groups codes by market text into "M1(c1,c2);M2(c3)" and sends them with the given
        /// action. The reply is not read, and a rise calculation starts afterwards without being
        /// awaited.
        /// </summary>
        private async Task ActionSecuritiesToCustomTable(string action)
        {
            string uid = DataCenter.Current.UserToken!.Info.UserID;
            string indexId = this.GetIndexId();
            Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
            foreach (Security sct in this.Securities)
            {
                string market = sct.Market.ToString();
                if (!dic.ContainsKey(market))
                {
                    dic.Add(market, new List<string>());
                }
                dic[market].Add(sct.Code.ToString());
            }

            StringBuilder strBuilder = new StringBuilder();
            foreach (var pair in dic)
            {
                StringBuilder codesBuilder = new StringBuilder();
                foreach (var code in pair.Value)
                {
                    if (!string.IsNullOrEmpty(codesBuilder.ToString()))
                    {
                        codesBuilder.Append(",");
                    }

                    codesBuilder.Append(code);
                }

                if (!string.IsNullOrEmpty(strBuilder.ToString()))
                {
                    strBuilder.Append(";");
                }
                strBuilder.Append($"{pair.Key}({codesBuilder})");
            }
            string ret = await Globals.HttpGetStringAsync(string.Format(_createUrl, uid, indexId, strBuilder, action), false);
            this.CalculateRise();
        }

        /// <summary>
        /// Returns "h" followed by the block id in hexadecimal, zero-padded to six characters in
        /// all. For example, id 26 is "1a", padding is 6 - 2 - 1 = 3 zeros, and the result is
        /// "h0001a". Ids with five or more hex digits get no padding because Max clamps the count
        /// at 0. When IsBad is true, the fixed "h00001" is returned.
        /// </summary>
        private string GetIndexId()
        {
            var indexId = "h00001";
            if (!this.Block.IsBad)
            {
                indexId = "h";
                var id36 = Convert.ToString(this.Block.id, 16);
                var max = System.Math.Max(0, 6 - id36.Length - 1);
                for (int i = 0; i < max; i++)
                {
                    indexId += "0";
                }

                indexId = indexId + id36;
            }

            return indexId;
        }
    }

    #endregion
    #endregion
}
