/*
 * Holds a chart's indicator setup: a list of indicators keyed by identity and period name, the
 * chart periods, and two dictionaries of K-line and trend indicator statuses keyed by identity.
 * Loading first runs Transform, which expands each template Indicator node in the defaults into
 * one copy per period and keeps an unexpanded copy of the defaults in defaultConfig. AddPeriod and
 * GetDefaultIndicator later build new indicators from that copy, so one of the import methods must
 * run before them. ExportConfig writes the expanded per-period indicators, not the templates.
 * IsUpdated rolls up the list's own flag and the flags of every indicator and status.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;


namespace DrabeTia.Glue
{
    /// <summary>
    /// The pair Identity and Period is kept unique in this list: AddOrUpdate and both imports
    /// remove any match before appending, so a replaced entry moves to the end of the list.
    /// </summary>
    public class IndicatorConfig : List<Indicator>, IConfig<System.Xml.Linq.XElement>
    {
        public IndicatorConfig()
        {
        }

        // 本 Config 是否被更新
        private bool _isUpdated = false;

        /// <summary>
        /// The getter returns true when this list's own flag is set or when any indicator, K-line
        /// status or trend status reports IsUpdated. The setter writes only the list's own flag, so
        /// setting it to false still reads true while any child is marked.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                if (!_isUpdated)
                {
                    if (!this.Exists(i => i.IsUpdated))
                    {
                        if (!_klineIndicatorStatus.ToList().Exists(i => i.Value.IsUpdated))
                        {
                            return _trendIndicatorStatus.ToList().Exists(i => i.Value.IsUpdated);

                        }
                    }
                }
                return true;
            }
            set
            {
                _isUpdated = value;
            }
        }

        /// <summary>
        /// K线指标状态
        /// </summary>
        private Dictionary<string, IndicatorStatus> _klineIndicatorStatus = new Dictionary<string, IndicatorStatus>();

        /// <summary>
        /// Replacing the whole dictionary marks the config as updated, and the same holds for
        /// TrendIndicatorStatus and IndicatorPeriods. Adding to or removing from the returned
        /// collection does not; after that, only the items' own flags are seen.
        /// </summary>
        public Dictionary<string, IndicatorStatus> KlineIndicatorStatus
        {
            get
            {
                return _klineIndicatorStatus;
            }
            set
            {
                _klineIndicatorStatus = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// 分时指标状态
        /// </summary>
        private Dictionary<string, IndicatorStatus> _trendIndicatorStatus = new Dictionary<string, IndicatorStatus>();
        public Dictionary<string, IndicatorStatus> TrendIndicatorStatus
        {
            get
            {
                return _trendIndicatorStatus;
            }
            set
            {
                _trendIndicatorStatus = value;
                _isUpdated = true;
            }
        }

        private List<IndicatorPeriod> _indicatorPeriods = new List<IndicatorPeriod>();
        /// <summary>
        /// These periods decide how many indicator copies Transform and AddPeriod create;
        /// ImportConfig appends to this list without checking for periods already present.
        /// </summary>
        public List<IndicatorPeriod> IndicatorPeriods
        {
            get
            {
                return _indicatorPeriods;
            }
            set
            {
                _indicatorPeriods = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// Returns true when an entry with the same Identity and Period was replaced and false when
        /// the indicator is new; in both cases the indicator is appended last.
        /// </summary>
        public bool AddOrUpdate(Indicator indicator)
        {
            bool updated = this.RemoveAll(i => i.Identity == indicator.Identity && i.Period == indicator.Period) > 0;
            this.Add(indicator);
            return updated;
        }

        /// <summary>
        /// Only indicators whose Period string equals period.name are scanned, and the largest
        /// IndicatorOffsetBefore among them is returned. With no match the result stays
        /// int.MinValue, so callers must read that value as "none". Example: offsets 3 and 7 give
        /// 7.
        /// </summary>
        public int GetMaxOffset(Privotec.Core.Period period)
        {
            int offset = int.MinValue;
            foreach (var indicator in this)
            {
                if (indicator.Period == period.name)
                {
                    if (indicator.IndicatorOffsetBefore > offset)
                    {
                        offset = indicator.IndicatorOffsetBefore;
                    }
                }
            }
            return offset;

        }

        /// <summary>
        /// Returns null when no indicator matches both the identity and the period.
        /// </summary>
        public Indicator FetchByIdentityAndPeriod(string identity, string Period)
        {
            return this.Where(i => i.Identity == identity && i.Period == Period).FirstOrDefault();
        }

        /// <summary>
        ///  导出配置
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement ExportConfig()
        {

            var rootElement = new System.Xml.Linq.XElement("IndicatorConfig");
            // 添加周期数元素
            var indicatorPeriodsElement = new System.Xml.Linq.XElement("IndicatorPeriods");
            // Show is written through bool.ToString as True or False; both importers compare it in
            // lower case, so either spelling reads back.
            this.IndicatorPeriods.ForEach(period =>
            {
                var periodElement = new System.Xml.Linq.XElement("Period", new XAttribute("Identity", period.Period.Id()), new XAttribute("Name", period.Period.name), new XAttribute("Show", period.Show));
                indicatorPeriodsElement.Add(periodElement);
            });

            rootElement.Add(indicatorPeriodsElement);

            // 添加指标元素
            this.ForEach(record =>
            {
                var element = record.ExportConfig();
                rootElement.Add(element);
            });

            // K线指标状态
            var klineIndicatorStatusElement = new System.Xml.Linq.XElement("KlineIndicatorStatus");

            foreach (var record in _klineIndicatorStatus.Values)
            {
                var element = record.ExportConfig();
                klineIndicatorStatusElement.Add(element);
            }

            rootElement.Add(klineIndicatorStatusElement);

            // 分时指标状态
            var trendIndicatorStatusElement = new System.Xml.Linq.XElement("TrendIndicatorStatus");

            foreach (var record in _trendIndicatorStatus.Values)
            {
                var element = record.ExportConfig();
                trendIndicatorStatusElement.Add(element);
            }

            rootElement.Add(trendIndicatorStatusElement);

            return rootElement;
        }

        /// <summary>
        ///  导入配置
        /// </summary>
        /// <returns></returns>
        public void ImportConfig(System.Xml.Linq.XElement xe)
        {

            // Transform changes xe in place: the template Indicator nodes are removed, one copy
            // per listed period is appended, and defaultConfig is set along the way.
            xe = Transform(xe, null);
            var periodsElement = xe.Element("IndicatorPeriods");
            foreach (var element in periodsElement.Elements())
            {
                // A period whose Identity is not an integer is skipped without error.
                if (int.TryParse(element.Attribute("Identity").Value, out var period))
                {
                    var periodInfo = new Privotec.Core.Period(period, element.Attribute("Name").Value);
                    bool show = element.Attribute("Show").Value.ToLower() == true.ToString().ToLower();
                    var periodMode = new IndicatorPeriod(periodInfo, show);
                    this.IndicatorPeriods.Add(periodMode);
                }
            }

            var records = xe.Elements("Indicator");
            foreach (var element in records)
            {
                var indicator = new Indicator();
                indicator.ImportConfig(element);
                // When two Indicator elements share both Identity and Period, the later one
                // replaces the earlier.
                this.RemoveAll(i => i.Identity == indicator.Identity && i.Period == indicator.Period);
                this.Add(indicator);
            }

            var klineIndicatorStatusElements = xe.Elements("KlineIndicatorStatus").Elements();
            foreach (var element in klineIndicatorStatusElements)
            {
                var klineIndicatorStatus = new IndicatorStatus();

                klineIndicatorStatus.ImportConfig(element);
                // For duplicate status identities, the first element is kept and later ones are
                // dropped.
                if (!this._klineIndicatorStatus.ContainsKey(klineIndicatorStatus.Identity))
                {
                    this._klineIndicatorStatus.Add(klineIndicatorStatus.Identity, klineIndicatorStatus);
                }
            }

            var trendIndicatorStatusElements = xe.Elements("TrendIndicatorStatus").Elements();
            foreach (var element in trendIndicatorStatusElements)
            {
                var trendIndicatorStatus = new IndicatorStatus();
                trendIndicatorStatus.ImportConfig(element);

                if (!this._trendIndicatorStatus.ContainsKey(trendIndicatorStatus.Identity))
                {
                    this._trendIndicatorStatus.Add(trendIndicatorStatus.Identity, trendIndicatorStatus);
                }
            }

        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                this.ImportConfig(xe_default);
                return;
            }

            // The expansion covers the user's periods plus any periods found only in the defaults,
            // so a period the user added gets its own indicator copies from the templates.
            xe_default = Transform(xe_default, xe_user);

            // 周期数
            List<System.Xml.Linq.XElement> periodsElements = new List<System.Xml.Linq.XElement>();
            periodsElements.AddRange(xe_default.Element("IndicatorPeriods").Elements());

            var xe_user_indicatorPeriod = xe_user.Element("IndicatorPeriods");
            if (xe_user_indicatorPeriod != null)
            {
                periodsElements.AddRange(xe_user_indicatorPeriod.Elements());

            }
            foreach (var identity in periodsElements.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                if (int.TryParse(identity, out var period))
                {
                    // Default periods are listed before user ones, so for an Identity present in
                    // both, this lookup returns the user element and its Name and Show are
                    // used. Periods found only in the user XML come after the defaults.
                    var element = periodsElements.LastOrDefault(e => e.Attribute("Identity").Value == identity);
                    var periodInfo = new Privotec.Core.Period(period, element.Attribute("Name").Value);
                    // A missing Show attribute yields null, which never equals "true", so that
                    // period is hidden.
                    bool show = element.Attribute("Show")?.Value.ToLower() == true.ToString().ToLower();
                    var periodMode = new IndicatorPeriod(periodInfo, show);
                    this.IndicatorPeriods.Add(periodMode);
                }
            }


            // 常规指标元素
            List<System.Xml.Linq.XElement> records = new List<System.Xml.Linq.XElement>();
            records.AddRange(xe_default.Elements("Indicator"));
            records.AddRange(xe_user.Elements("Indicator"));

            // Distinct compares Identity alone, so an expanded default copy and a user entry with
            // the same identity produce a single indicator.
            foreach (var identity in records.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                {
                    var indicator = new Indicator();
                    // element1 is null for an identity found only in the user XML. The user lookup
                    // scans every child and reads the attribute with a null check, because wrapper
                    // elements such as IndicatorPeriods have no Identity.
                    var element1 = xe_default.Elements("Indicator").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    var element = xe_user.Elements().FirstOrDefault(e => e.Attribute("Identity")?.Value == identity);
                    indicator.ImportMergedConfig(element1, element);
                    this.RemoveAll(i => i.Identity == indicator.Identity && i.Period == indicator.Period);
                    this.Add(indicator);
                }
            }
            var klineIndicatorStatusElements1 = xe_default.Elements("KlineIndicatorStatus").Elements();
            var klineIndicatorStatusElements2 = xe_user.Elements("KlineIndicatorStatus").Elements();


            // Only identities from the defaults are iterated, so a status present only in the user
            // XML is not loaded; a matching user element, when found, is merged over the default.
            foreach (var identity in klineIndicatorStatusElements1.Select(e => e.Attribute("Identity").Value))
            {

                var klineIndicatorStatus = new IndicatorStatus();

                var element1 = klineIndicatorStatusElements1.FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                var element2 = klineIndicatorStatusElements2.FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                klineIndicatorStatus.ImportMergedConfig(element1, element2);

                if (!this._klineIndicatorStatus.ContainsKey(klineIndicatorStatus.Identity))
                {
                    this._klineIndicatorStatus.Add(klineIndicatorStatus.Identity, klineIndicatorStatus);
                }
            }

            var trendIndicatorStatusElements1 = xe_default.Elements("TrendIndicatorStatus").Elements();
            var trendIndicatorStatusElements2 = xe_user.Elements("TrendIndicatorStatus").Elements();
            // Same rule as the K-line statuses: the defaults decide which trend statuses exist.
            foreach (var identity in trendIndicatorStatusElements1.Select(e => e.Attribute("Identity").Value))
            {
                var trendIndicatorStatus = new IndicatorStatus();
                var element1 = trendIndicatorStatusElements1.FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                var element2 = trendIndicatorStatusElements2.FirstOrDefault(e => e.Attribute("Identity").Value == identity);

                trendIndicatorStatus.ImportMergedConfig(element1, element2);

                if (!this._trendIndicatorStatus.ContainsKey(trendIndicatorStatus.Identity))
                {
                    this._trendIndicatorStatus.Add(trendIndicatorStatus.Identity, trendIndicatorStatus);
                }
            }
        }
        /// <summary>
        /// Direct sets only the list's own flag; Recursion also passes the value to every indicator,
        /// every K-line status and every trend status.
        /// </summary>
        public void UpdatedMarkAs(bool isUpdated, UpdateMethod method = UpdateMethod.Direct)
        {
            _isUpdated = isUpdated;
            if (method == UpdateMethod.Recursion)
            {
                foreach (var indicator in this)
                {
                    indicator.UpdatedMarkAs(isUpdated, method);

                }
                foreach (var klineIndicatorStatus in this.KlineIndicatorStatus)
                {
                    klineIndicatorStatus.Value.UpdatedMarkAs(isUpdated, method);
                }
                foreach (var trendIndicatorStatus in this.TrendIndicatorStatus)
                {
                    trendIndicatorStatus.Value.UpdatedMarkAs(isUpdated, method);
                }
        }
        }

        /// <summary>
        /// Unexpanded copy of the XML last passed to Transform. It stays null until one of the
        /// import methods has run, and AddPeriod reads it without a null check.
        /// </summary>
        System.Xml.Linq.XElement defaultConfig;
        private System.Xml.Linq.XElement Transform(System.Xml.Linq.XElement xe_default, System.Xml.Linq.XElement xe_user)
        {
            // The copy is taken before the removal below, so the templates survive for AddPeriod
            // and GetDefaultIndicator.
            defaultConfig = xe_default.DeepCopy();
            // 对模板配置进行转换            
            // 先将default移除
            List<System.Xml.Linq.XElement> indNodes = xe_default.Elements("Indicator").ToList();
            indNodes.ForEach(i => i.Remove());
            List<System.Xml.Linq.XElement> periodsElements = new List<System.Xml.Linq.XElement>();
            // xe_user is null when called from ImportConfig; then only the default periods are
            // used.
            var xe_user_indicatorPeriod = xe_user?.Element("IndicatorPeriods");
            if (xe_user_indicatorPeriod != null)
            {
                periodsElements.AddRange(xe_user_indicatorPeriod.Elements());
                
            }
            // User periods come first, and a default period is added only when no user period has
            // the same Identity, so for shared periods the user's Name goes into the generated
            // identities.
            foreach (var element in xe_default.Element("IndicatorPeriods").Elements())
            {              
                if (!periodsElements.Exists(e => e.Attribute("Identity").Value == element.Attribute("Identity").Value))
                {
                    periodsElements.Add(element);
                }
            }
            foreach (var node in indNodes)
            {
                // 复用模板
                string nodeString = node.ToString();
                foreach(var element in periodsElements)
                {
                    System.Xml.Linq.XElement newNode = System.Xml.Linq.XElement.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(nodeString)));
                    // Example: a template named MA and a period named Day give Identity MA_Day and
                    // Period Day; 3 templates and 2 periods append 6 nodes.
                    newNode.SetAttributeValue("Identity", newNode.Attribute("Name").Value + "_" + element.Attribute("Name").Value);
                    newNode.SetAttributeValue("Period", element.Attribute("Name").Value);
                    xe_default.Add(newNode);
                }                
            }
            return xe_default;
        }

        public void AddPeriod(IndicatorPeriod indicatorPeriod)
        {
            var period = indicatorPeriod.Period;                      
            // The loop works on a copy so that defaultConfig keeps its templates unchanged.
            foreach (var node in defaultConfig.DeepCopy().Elements("Indicator"))
            {
                string indicatorName = node.Attribute("Name").Value;
                // An existing indicator with the generated identity is kept, so adding a period
                // again does not overwrite its settings.
                if (!this.Exists(i => i.Identity == indicatorName + "_" + period.name))
                {
                    node.SetAttributeValue("Identity", indicatorName + "_" + period.name);
                    node.SetAttributeValue("Period", period.name);
                    Indicator indicator = new Indicator();
                    indicator.ImportConfig(node);
                    this.Add(indicator);
                }
            }
            // The period itself is added only once, matched by Period equality.
            if (!this.IndicatorPeriods.Exists(p => p.Period == indicatorPeriod.Period))
            {
                this.IndicatorPeriods.Add(indicatorPeriod);
            }  
        }

        /// <summary>
        /// Removes the first matching period entry and every indicator whose Period string equals
        /// the period's name; the status dictionaries are left unchanged.
        /// </summary>
        public void RemovePeriod(IndicatorPeriod indicatorPeriod)
        {
            var removeTime = this.IndicatorPeriods.FirstOrDefault(p=>p.Period== indicatorPeriod.Period);
            if(removeTime != null)
            {
                this.IndicatorPeriods.Remove(removeTime);
            }
            List<Indicator> indicators = this.Where(indicator => indicator.Period == indicatorPeriod.Period.name).ToList();
            if (indicators.Count > 0)
            {
                indicators.ForEach(i => { this.Remove(i); });
            }
            
        }

        /// <summary>
        /// Builds a fresh indicator from the template named indName, with Identity set to
        /// name_period. A blank Indicator is returned when no import has run or when no template
        /// has that name.
        /// </summary>
        public Indicator GetDefaultIndicator(string period,string indName)
        {
            var indicator = new Indicator();
            if(defaultConfig == null)
            {
                return indicator;
            }
            
            System.Xml.Linq.XElement node = defaultConfig.DeepCopy().Elements("Indicator").FirstOrDefault(e => e.Attribute("Name").Value == indName);
            if (node != null)
            {
                string indicatorName = node.Attribute("Name").Value;
                node.SetAttributeValue("Identity", indicatorName + "_" + period);
                node.SetAttributeValue("Period", period);
                indicator.ImportConfig(node);
            }
            return indicator;
        }
    }

    public static class XElementExtension
    {
        /// <summary>
        /// The element is written to text and parsed again, so the result shares no nodes with the
        /// source and has no parent.
        /// </summary>
        public static XElement DeepCopy(this XElement element)
        {
            return  System.Xml.Linq.XElement.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(element.ToString())));
        }
    }

    /// <summary>
    /// Pairs a chart period with its visibility; IsSelected is not set by the constructor and is
    /// not written by ExportConfig.
    /// </summary>
    public class IndicatorPeriod
    {
        public Privotec.Core.Period Period { get; set; }
        public bool Show { get; set; }
        public bool IsSelected { get; set; }
        public IndicatorPeriod(Privotec.Core.Period period, bool show)
        {
            Period = period;
            Show = show;
        }
    }


}
