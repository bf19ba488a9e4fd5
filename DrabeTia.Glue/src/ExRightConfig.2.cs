/*
 * Holds the list of price-adjustment options (ExRightStatus) and moves it to and from XML. Import
 * builds one option per default element and stamps its Identity as page prefix plus Name. Merged
 * import finds the user element with that same identity and lets its attributes override the
 * defaults. IsUpdated combines this object's flag with every option's flag, and UpdatedMarkAs can
 * reset either just this level or both. GetCbasStatus reports the selected option's name.
 */
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class ExRightConfig : IConfig<XElement>
    {
        /// <summary>
        /// Options are imported once per entry here; with only "1", identities take the form "1_"
        /// plus Name.
        /// </summary>
        string[] pages = new string[] { "1" };

        private bool _isUpdated = false;

        private List<ExRightStatus> _exRightSettings = new List<ExRightStatus>();

        public List<ExRightStatus> ExRightSettings
        {
            get => _exRightSettings;
            set
            {
                _exRightSettings = value;
                _isUpdated = true;
            }
        }

        public bool IsUpdated
        {
            // Reads true if the list was replaced or any single option has changed.
            get => _isUpdated || ExRightSettings.Exists(s => s.IsUpdated);
            set => _isUpdated = value;
        }
        /// <summary>
        /// 导入配置
        /// </summary>
        /// <param name="xe">一个描述值</param>
        public void ImportConfig(XElement xe)
        {
            foreach (string page in pages)
            {
                // Options are appended without clearing, so importing twice into one instance
                // lists each option twice.
                var exRight = xe.Elements("ExRightStatus");
                foreach (var er in exRight)
                {
                    string Identity = page + "_" + er.Attribute("Name").Value;

                    ExRightStatus temp = new ExRightStatus();
                    // Writes the identity back into the passed-in element itself, which must
                    // already carry both Name and Identity attributes.
                    er.Attribute("Identity").Value = Identity;
                    temp.ImportConfig(er);
                    ExRightSettings.Add(temp);
                }
            }
        }
        /// <summary>
        /// 导出配置文件
        /// </summary>
        /// <returns></returns>
        public XElement ExportConfig()
        {
            XElement xeExright = new XElement("ExRightConfig");
            foreach (ExRightStatus item in ExRightSettings)
            {
                // Each option exports only Identity and Selected; Name and Value come back from
                // the defaults on merged import.
                xeExright.Add(item.ExportConfig());
            }
            return xeExright;
        }
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                // With no user XML, the defaults are taken unchanged.
                ImportConfig(xe_default);
                return;
            }

            foreach (string page in pages)
            {
                var exRight = xe_default.Elements("ExRightStatus");
                foreach (var er in exRight)
                {
                    string identity = page + "_" + er.Attribute("Name").Value;

                    ExRightStatus temp = new ExRightStatus();
                    er.Attribute("Identity").Value = identity;

                    // Example: the default Name "X" on page "1" matches the user element whose
                    // Identity is "1_X". With no match, o is null and that option keeps its
                    // default values. Every user ExRightStatus element must have an Identity
                    // attribute.
                    XElement o = xe_user.Elements("ExRightStatus").FirstOrDefault(e => e.Attribute("Identity").Value == identity);

                    temp.ImportMergedConfig(er, o);
                    ExRightSettings.Add(temp);
                }
            }
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this._isUpdated = updated;
            if (UpdateMethod.Recursion == method)
            {
                // Direct resets only this flag, so IsUpdated can still read true through an option
                // that is still marked.
                this.ExRightSettings.ForEach(s => s.UpdatedMarkAs(updated,method));
            }
        }


        public IEnumerable<ExRightStatus> GetrightstatusByPage(string page)
        {
            // The trailing "_" keeps page "1" from matching identities such as "10_A".
            return _exRightSettings.Where(s => s.Identity.StartsWith(page + "_"));
        }

        public string GetCbasStatus()
        {
            // The first selected option wins; when none is selected, the fixed name "前复权" is
            // returned.
            var item = this.ExRightSettings.FirstOrDefault(s => s.Selected);
            if (item != null)
                return item.Name;
            else
                return "前复权";
        }
    }
}
