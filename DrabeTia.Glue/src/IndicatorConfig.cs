/*
 * Holds a list of Indicator objects together with the periods they apply to and two Identity-keyed
 * sets of IndicatorStatus (kline and trend), and round-trips them through XML. Import first runs
 * Transform, which expands every default Indicator element into one copy per period and keeps an
 * unexpanded deep copy of the default document in defaultConfig. AddPeriod and GetDefaultIndicator
 * later rebuild indicators from that copy, so one of the import methods must run before them.
 * ImportMergedConfig overlays a user document on the defaults section by section. A dirty flag
 * here combines with the children's own flags in IsUpdated, and UpdatedMarkAs sets or clears them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
namespace DrabeTia.Glue
{
    public class IndicatorConfig : List<Indicator>, IConfig<XElement>
    {
        /// <summary>
        /// Kline statuses keyed by their Identity; imports add an entry only when its key is
        /// absent, so the first status read for a key is kept.
        /// </summary>
        private Dictionary<string, IndicatorStatus> _klineIndicatorStatus = new Dictionary<string, IndicatorStatus>();
        private Dictionary<string, IndicatorStatus> _trendIndicatorStatus = new Dictionary<string, IndicatorStatus>();
        /// <summary>
        /// Periods in the order read or added; imports append to this list without clearing it
        /// first.
        /// </summary>
        private List<IndicatorPeriod> _indicatorPeriods = new List<IndicatorPeriod>();
        private bool _isUpdated = false;
        /// <summary>
        /// Deep copy of the default document taken by Transform before its Indicator templates are
        /// expanded; null until an import has run.
        /// </summary>
        private XElement defaultConfig;
        /// <summary>
        /// Reports true when the own flag is set or when any indicator, kline status or trend
        /// status reports IsUpdated; changes inside IndicatorPeriods are not consulted.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                if (!_isUpdated)
                {
                    bool isUpdated = Exists(i => i.IsUpdated);
                    if (!isUpdated)
                    {
                        isUpdated = _klineIndicatorStatus.ToList().Exists(i => i.Value.IsUpdated);
                    }
                    if (!isUpdated)
                    {
                        isUpdated = _trendIndicatorStatus.ToList().Exists(i => i.Value.IsUpdated);
                    }
                    return isUpdated;
                }
                return true;
            }
            // Writes only the own flag, so assigning false still leaves the getter true while any
            // child is flagged; UpdatedMarkAs with Recursion clears everything.
            set
            {
                _isUpdated = value;
            }
        }
        /// <summary>
        /// Assigning a new dictionary marks the config updated, but adding to or removing from the
        /// current one does not; the same holds for TrendIndicatorStatus and IndicatorPeriods.
        /// </summary>
        public Dictionary<string, IndicatorStatus> KlineIndicatorStatus
        {
            get => _klineIndicatorStatus;
            set
            {
                _klineIndicatorStatus = value;
                _isUpdated = true;
            }
        }
        public Dictionary<string, IndicatorStatus> TrendIndicatorStatus
        {
            get => _trendIndicatorStatus;
            set
            {
                _trendIndicatorStatus = value;
                _isUpdated = true;
            }
        }
        public List<IndicatorPeriod> IndicatorPeriods
        {
            get => _indicatorPeriods;
            set
            {
                _indicatorPeriods = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// Removes every indicator with the same Identity and Period, then appends the given one at
        /// the end, so a replaced indicator changes position; returns true only if at least one was
        /// removed.
        /// </summary>
        public bool AddOrUpdate(Indicator indicator)
        {
            bool updated = RemoveAll(i => i.Identity == indicator.Identity && i.Period == indicator.Period) > 0;
            Add(indicator);
            return updated;
        }
        /// <summary>
        /// Indicators are matched on the period's name; when none belongs to that period the result
        /// stays int.MinValue rather than zero.
        /// </summary>
        public int GetMaxOffset(Privotec.Core.Period period)
        {
            int max = int.MinValue;
            foreach (Indicator i in this)
            {
                if (i.Period == period.name && i.IndicatorOffsetBefore > max)
                {
                    max = i.IndicatorOffsetBefore;
                }
            }
            return max;
        }
        /// <summary>
        /// Returns the first indicator with both the given Identity and Period string, or null when
        /// none matches.
        /// </summary>
        public Indicator FetchByIdentityAndPeriod(string identity, string Period) => this.Where(i => i.Identity == identity && i.Period == Period).FirstOrDefault();
        /// <summary>
        /// Writes IndicatorPeriods first, then one element per indicator directly under the root,
        /// then the kline and trend status lists, each status written by
        /// IndicatorStatus.ExportConfig.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement rootElement = new XElement("IndicatorConfig");
            XElement indicatorPeriodsElement = new XElement("IndicatorPeriods");
            IndicatorPeriods.ForEach(period =>
            {
                // XAttribute writes the bool Show as lowercase true or false, which the import
                // methods compare against case-insensitively.
                XElement xe = new XElement("Period", new XAttribute("Identity", period.Period.Id()),
                                                     new XAttribute("Name", period.Period.name),
                                                     new XAttribute("Show", period.Show));
                indicatorPeriodsElement.Add(xe);
            });
            rootElement.Add(indicatorPeriodsElement);
            ForEach(record =>
            {
                XElement e = record.ExportConfig();
                rootElement.Add(e);
            });
            //kline Indicator
            XElement klineList = new XElement("KlineIndicatorStatus");
            foreach (IndicatorStatus kis in _klineIndicatorStatus.Values)
            {
                XElement xe = kis.ExportConfig();
                klineList.Add(xe);
            }
            rootElement.Add(klineList);
            XElement trendList = new XElement("TrendIndicatorStatus");
            foreach (IndicatorStatus kis in _trendIndicatorStatus.Values)
            {
                XElement xe = kis.ExportConfig();
                trendList.Add(xe);
            }
            rootElement.Add(trendList);
            return rootElement;
        }
        /// <summary>
        /// Runs Transform on the passed element, which removes its Indicator elements in place and
        /// re-adds one copy per period listed in the document, so the caller's XElement is altered.
        /// Periods and indicators are then read from the transformed tree, and statuses from their
        /// two sections.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            xe = Transform(xe, null);
            XElement indicatorPeriods = xe.Element("IndicatorPeriods");
            foreach (XElement period in indicatorPeriods.Elements())
            {
                // Periods whose Identity is not an integer are skipped; Name and Show must be
                // present or reading them throws.
                if (int.TryParse(period.Attribute("Identity").Value, out int id))
                {
                    Privotec.Core.Period p = new Privotec.Core.Period(id, period.Attribute("Name").Value);
                    bool show = period.Attribute("Show").Value.ToLower() == true.ToString().ToLower();
                    IndicatorPeriod ip = new IndicatorPeriod(p, show);
                    IndicatorPeriods.Add(ip);
                }
            }
            //Indicator
            IEnumerable<XElement> indicatorList = xe.Elements("Indicator");
            foreach (XElement indicator in indicatorList)
            {
                Indicator ind = new Indicator();
                ind.ImportConfig(indicator);
                // A later element with the same Identity and Period replaces an earlier one.
                RemoveAll(i => i.Identity == ind.Identity && i.Period == ind.Period);
                Add(ind);
            }
            //kline Indicator
            IEnumerable<XElement> klineList = xe.Elements("KlineIndicatorStatus").Elements();
            foreach (XElement indicatorStatus in klineList)
            {
                IndicatorStatus status = new IndicatorStatus();
                status.ImportConfig(indicatorStatus);
                // An Identity already present keeps its existing status and the newly read one is
                // dropped.
                if (!_klineIndicatorStatus.ContainsKey(status.Identity))
                {
                    _klineIndicatorStatus.Add(status.Identity, status);
                }
            }
            IEnumerable<XElement> trendList = xe.Elements("TrendIndicatorStatus").Elements();
            foreach (XElement indicatorStatus in trendList)
            {
                IndicatorStatus status = new IndicatorStatus();
                status.ImportConfig(indicatorStatus);
                if (!_trendIndicatorStatus.ContainsKey(status.Identity))
                {
                    _trendIndicatorStatus.Add(status.Identity, status);
                }
            }
        }

        /// <summary>
        /// With no user document this is a plain ImportConfig of the defaults. Otherwise the
        /// defaults are transformed against the user's periods, then periods and indicators take
        /// the union of both documents while statuses take only the default entries.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            xe_default = Transform(xe_default, xe_user);
            List<XElement> list = new List<XElement>();
            //indicatorPeriods
            list.AddRange(xe_default.Element("IndicatorPeriods").Elements());
            XElement up = xe_user.Element("IndicatorPeriods");
            if (up != null)
            {
                list.AddRange(up.Elements());
            }

            // Each distinct period Identity becomes one entry; because user periods were appended
            // after the defaults, LastOrDefault prefers the user's element, so Identity 5 present
            // in both takes the user's Name and Show.
            foreach (string ide in list.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                if (int.TryParse(ide, out int id))
                {
                    XElement ip = list.LastOrDefault(e => e.Attribute("Identity").Value == ide);
                    Privotec.Core.Period p = new Privotec.Core.Period(id, ip.Attribute("Name").Value);
                    // A missing Show attribute reads as false here, whereas ImportConfig requires
                    // it.
                    bool show = ip.Attribute("Show")?.Value.ToLower() == true.ToString().ToLower();
                    IndicatorPeriod period = new IndicatorPeriod(p, show);
                    IndicatorPeriods.Add(period);
                }
            }

            list.Clear();
            list.AddRange(xe_default.Elements("Indicator"));
            list.AddRange(xe_user.Elements("Indicator"));
            // Identities come from the expanded default indicators and from the user's Indicator
            // elements, so an indicator found only in the user document is still imported, with a
            // null default element passed on.
            foreach (string ide in list.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                Indicator ind = new Indicator();
                XElement indicator_default = xe_default.Elements("Indicator").FirstOrDefault(e => e.Attribute("Identity").Value == ide);
                // This lookup scans every direct child of the user root that has an Identity
                // attribute, not only Indicator elements.
                XElement indicator_user = xe_user.Elements().FirstOrDefault(e => e.Attribute("Identity")?.Value == ide);
                ind.ImportMergedConfig(indicator_default, indicator_user);
                RemoveAll(i => i.Identity == ind.Identity && i.Period == ind.Period);
                Add(ind);
            }
            //kline Indicator
            IEnumerable<XElement> ks_default = xe_default.Elements("KlineIndicatorStatus");
            IEnumerable<XElement> ks_user = xe_user.Elements("KlineIndicatorStatus");
            // Only statuses defined in the defaults are iterated, so a user status whose Identity
            // is absent from the defaults is ignored; the matching user element, when found, is
            // passed along with the default.
            foreach (string ide in ks_default.Elements().Select(e => e.Attribute("Identity").Value))
            {
                IndicatorStatus ind = new IndicatorStatus();
                XElement status_default = ks_default.Elements().FirstOrDefault(e => e.Attribute("Identity").Value == ide);
                XElement status_user = ks_user.Elements().FirstOrDefault(e => e.Attribute("Identity").Value == ide);
                ind.ImportMergedConfig(status_default, status_user);
                if (!_klineIndicatorStatus.ContainsKey(ind.Identity))
                {
                    _klineIndicatorStatus.Add(ind.Identity, ind);
                }
            }
            IEnumerable<XElement> ts_default = xe_default.Elements("TrendIndicatorStatus");
            IEnumerable<XElement> ts_user = xe_user.Elements("TrendIndicatorStatus");
            foreach (string ide in ts_default.Elements().Select(e => e.Attribute("Identity").Value))
            {
                IndicatorStatus ind = new IndicatorStatus();
                XElement status_default = ts_default.Elements().FirstOrDefault(e => e.Attribute("Identity").Value == ide);
                XElement status_user = ts_user.Elements().FirstOrDefault(e => e.Attribute("Identity").Value == ide);
                ind.ImportMergedConfig(status_default, status_user);
                if (!_trendIndicatorStatus.ContainsKey(ind.Identity))
                {
                    _trendIndicatorStatus.Add(ind.Identity, ind);
                }
            }

        }
        /// <summary>
        /// Sets the own flag; with Direct the children keep their flags, with Recursion the same
        /// value is pushed into every indicator and every status in both dictionaries.
        /// </summary>
        public void UpdatedMarkAs(bool isUpdated, UpdateMethod method = UpdateMethod.Direct)
        {
            _isUpdated = isUpdated;
            if (method == UpdateMethod.Recursion)
            {
                foreach (Indicator ind in this)
                {
                    ind.UpdatedMarkAs(isUpdated, method);
                }
                foreach (KeyValuePair<string, IndicatorStatus> kvp in KlineIndicatorStatus)
                {
                    kvp.Value.UpdatedMarkAs(isUpdated, method);
                }
                foreach (KeyValuePair<string, IndicatorStatus> kvp in TrendIndicatorStatus)
                {
                    kvp.Value.UpdatedMarkAs(isUpdated, method);
                }
            }
        }
        /// <summary>
        /// Returns the same xe_default instance after expanding it. Each default Indicator element
        /// is treated as a template: it is removed and replaced by one clone per period, where the
        /// periods are the user's ones first and then every default period whose Identity the user
        /// lacks.
        /// </summary>
        private XElement Transform(XElement xe_default, XElement xe_user)
        {
            // Taken before the templates are removed so AddPeriod and GetDefaultIndicator still
            // see the unexpanded Indicator elements.
            defaultConfig = xe_default.DeepCopy();
            List<XElement> indicators_default = xe_default.Elements("Indicator").ToList();
            indicators_default.ForEach(i => i.Remove());

            List<XElement> periods = new List<XElement>();
            XElement up = xe_user?.Element("IndicatorPeriods");
            if (up != null)
            {
                periods.AddRange(up.Elements());
            }

            foreach (XElement p in xe_default.Element("IndicatorPeriods").Elements())
            {
                //user没有此period
                if (!periods.Exists(e => e.Attribute("Identity").Value == p.Attribute("Identity").Value))
                {
                    periods.Add(p);
                }
            }
            foreach (XElement indc in indicators_default)
            {
                string indstr = indc.ToString();
                foreach (XElement period in periods)
                {
                    // Each clone is parsed from the template's text so edits do not touch the
                    // template; a template named A with periods named P1 and P2 yields Identity
                    // A_P1 with Period P1 and Identity A_P2 with Period P2.
                    XElement periodind = XElement.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(indstr)));
                    periodind.SetAttributeValue("Identity", periodind.Attribute("Name").Value + "_" + period.Attribute("Name").Value);
                    periodind.SetAttributeValue("Period", period.Attribute("Name").Value);
                    xe_default.Add(periodind);
                }
            }
            return xe_default;
        }

        //添加一个交易周期的内置指标
        public void AddPeriod(IndicatorPeriod indicatorPeriod)
        {
            // Adds template indicators from defaultConfig for this period, using the same
            // Name_period identity as Transform, then registers the period itself if no existing
            // entry compares equal; defaultConfig must already be set by an import.
            Privotec.Core.Period period = indicatorPeriod.Period;
            XElement defaultConfigCopy = defaultConfig.DeepCopy();
            var xeIndicators = defaultConfigCopy.Elements("Indicator");
            foreach (XElement indxe in xeIndicators)
            {
                string indicatorName = indxe.Attribute("Name").Value;
                // Only the Identity string is checked, so an indicator already present for this
                // period is kept rather than reset to its defaults.
                bool indexInPeriodExist = Exists(i => i.Identity == indicatorName + "_" + period.name);
                if (!indexInPeriodExist)
                {
                    indxe.SetAttributeValue("Identity", indicatorName + "_" + period.name);
                    indxe.SetAttributeValue("Period", period.name);
                    Indicator ind = new Indicator();
                    ind.ImportConfig(indxe);
                    Add(ind);
                }
            }

            if (!IndicatorPeriods.Exists(p => p.Period == indicatorPeriod.Period))
            {
                IndicatorPeriods.Add(indicatorPeriod);
            }
        }

        //删除一个交易周期的内置指标
        public void RemovePeriod(IndicatorPeriod indicatorPeriod)
        {
            // Drops the first matching period entry and every indicator whose Period equals the
            // period's name; kline and trend statuses are left unchanged.
            IndicatorPeriod indp = IndicatorPeriods.FirstOrDefault(p => p.Period == indicatorPeriod.Period);
            if (indp != null)
            {
                IndicatorPeriods.Remove(indp);
            }
            List<Indicator> indicators = this.Where(indicator => indicator.Period == indicatorPeriod.Period.name).ToList();
            if (indicators.Count > 0)
            {
                indicators.ForEach(i => Remove(i));
            }
        }

        #region 指标获取默认值
        /// <summary>
        /// Builds a fresh Indicator from the template named indName, stamped with Identity
        /// indName_period and the given period. Without a prior import or a matching template it
        /// returns an Indicator straight from its parameterless constructor. The template comes
        /// from a copy, so defaultConfig stays unchanged.
        /// </summary>
        public Indicator GetDefaultIndicator(string period, string indName)
        {
            Indicator ind_default = new Indicator();
            if (defaultConfig != null)
            {
                XElement indxe = defaultConfig.DeepCopy().Elements("Indicator").FirstOrDefault(e => e.Attribute("Name").Value == indName);
                if (indxe != null)
                {
                    string indicatorName = indxe.Attribute("Name").Value;
                    indxe.SetAttributeValue("Identity", indicatorName + "_" + period);
                    indxe.SetAttributeValue("Period", period);
                    ind_default.ImportConfig(indxe);
                }
            }
            return ind_default;
        }
        #endregion
    }
    public static class XElementExtension
    {
        /// <summary>
        /// Copies by writing the element to text and parsing it back from a UTF-8 stream, giving a
        /// tree with no links to the source.
        /// </summary>
        public static XElement DeepCopy(this XElement element)
        {
            return XElement.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(element.ToString())));
        }
    }
}
