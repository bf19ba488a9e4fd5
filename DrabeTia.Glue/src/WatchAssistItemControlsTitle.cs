/*
 * Holds one titled group of watch controls in two lists, ordinary and special, and moves the group
 * to and from XML. ExportConfig writes the group's Identity, Name and Title as attributes and then
 * appends each control's own element. ImportConfig rebuilds both lists from those child elements.
 * ImportMergedConfig builds the group from a default element and an optional user element, pairing
 * controls by their Identity attribute. Property setters raise IsUpdated, while the import methods
 * write the fields directly and leave the flag as it was; Clone gives a copy whose controls are
 * cloned too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class WatchAssistItemControlsTitle:DynamicParameterBase, IConfig<XElement>
    {
        #region 

        string _identity;
        string _name;
        string _title;
        /// <summary>
        /// Both lists are replaced wholesale by the import methods, so a reference to an old list
        /// held elsewhere stops reflecting the group after an import.
        /// </summary>
        List<WatchAssistControl> _watchAssistControls;
        List<WatchAssistSpecialControl> _watchAssistSpecialControls;

        public string Identity
        {
            get
            {
                return _identity;
            }
            set
            {
                _identity = value;
                IsUpdated = true;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                IsUpdated = true;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                IsUpdated = true;
            }
        }

        public List<WatchAssistControl> WatchAssistControls
        {
            get
            {
                return _watchAssistControls;
            }
            set
            {
                _watchAssistControls = value;
                // Only assigning a whole list raises IsUpdated; calling Add or Remove on the list
                // does not pass through this setter and leaves the flag unchanged.
                IsUpdated = true;
            }
        }

        public List<WatchAssistSpecialControl> WatchAssistSpecialControls
        {
            get
            {
                return _watchAssistSpecialControls;
            }
            set
            {
                _watchAssistSpecialControls = value;
                IsUpdated = true;
            }
        }



        #endregion
        /// <summary>
        /// Raised by every property setter; only UpdatedMarkAs or a direct assignment lowers it
        /// again.
        /// </summary>
        public bool IsUpdated { get; set; }

        #region public method


        public XElement ExportConfig()
        {


            // Element and attribute names come from nameof, so renaming the class or these
            // properties changes the XML that ImportConfig looks for. XAttribute rejects a null
            // value, so Identity, Name and Title must be set before export.
            XElement xe = new XElement(nameof(WatchAssistItemControlsTitle),
            new XAttribute(nameof(Identity), Identity), new XAttribute(nameof(Name), Name), new XAttribute(nameof(Title), Title));
              
                // Ordinary controls are written before special ones, and each list keeps its own
                // order. Both lists must be non-null, because foreach over null throws.
                List<WatchAssistControl> watchAssistControls = _watchAssistControls;
                foreach (var watchAssistControl in watchAssistControls)
                {
                    xe.Add(watchAssistControl.ExportConfig());
                }
                List<WatchAssistSpecialControl> watchAssistSpecialControls = _watchAssistSpecialControls;
                foreach (var watchAssistControl in watchAssistSpecialControls)
                {
                    xe.Add(watchAssistControl.ExportConfig());
                }
                return xe;
        }


        public void ImportConfig(XElement xe)
        {
            // A fresh list discards any controls already held. Each attribute is read through
            // .Value without a null check, so all three must be present.
            _watchAssistControls =
                new List<WatchAssistControl>();
         
            
            _identity = xe.Attribute(nameof(Identity)).Value;
            _name = xe.Attribute(nameof(Name)).Value;
            _title = xe.Attribute(nameof(Title)).Value;


            // Children are picked by element name, so special-control elements never land in this
            // list and any other child element is ignored.
            foreach (var e in xe.Elements(nameof(WatchAssistControl)))
            {
                var watchAssistControl = new WatchAssistControl();
                watchAssistControl.ImportConfig(e);
                _watchAssistControls.Add(watchAssistControl);
            }

            _watchAssistSpecialControls =
                new List<WatchAssistSpecialControl>();
            foreach (var watchAssistControl in xe.Elements(nameof(WatchAssistSpecialControl)))
            {
                var watchAssistSpecialControl = new WatchAssistSpecialControl();
                watchAssistSpecialControl.ImportConfig(watchAssistControl);
                _watchAssistSpecialControls.Add(watchAssistSpecialControl);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // Without a user element, the default is loaded as it stands.
            if(xe_user==null)
            {
               ImportConfig(xe_default);
                return;
            }


            _watchAssistControls =
               new List<WatchAssistControl>();
            _watchAssistSpecialControls =
               new List<WatchAssistSpecialControl>();

            // Each group attribute comes from the user element when it exists there, even if it is
            // empty, because only a missing attribute yields null; otherwise it comes from the
            // default.
            _identity = (xe_user.Attribute(nameof(Identity))?.Value ?? xe_default.Attribute(nameof(Identity)).Value);

            _name =  (xe_user.Attribute(nameof(Name))?.Value ?? xe_default.Attribute(nameof(Name)).Value);

            _title = (xe_user.Attribute(nameof(Title))?.Value ?? xe_default.Attribute(nameof(Title)).Value);
            
            // Keys are gathered from default elements first and then from user ones, and Distinct
            // keeps the first appearance, so defaults keep their order and user-only controls are
            // appended. Example: default A, B and user B, C give keys A, B, C. A gets a null user
            // element and is loaded from the default alone, B merges both, and C gets a null
            // default element.
            List<XElement> elements=xe_default.Elements(nameof(WatchAssistControl)).ToList();
            elements.AddRange(xe_user.Elements(nameof(WatchAssistControl)));
            foreach (var key in elements.Select(e=>e.Attribute("Identity").Value).Distinct())
            {
                var watchAssistControl = new WatchAssistControl();

                // FirstOrDefault takes the first element with the key, so a later duplicate
                // Identity within the same parent is ignored.
                XElement xElement_Control_user = xe_user.Elements(nameof(WatchAssistControl)).FirstOrDefault(e => e.Attribute("Identity").Value == key);
                XElement xElement_Control_default = xe_default.Elements(nameof(WatchAssistControl)).FirstOrDefault(e => e.Attribute("Identity").Value == key);
                watchAssistControl.ImportMergedConfig(xElement_Control_default, xElement_Control_user);
                _watchAssistControls.Add(watchAssistControl);
            }


            // Special controls are merged by the same Identity rule, independently of the ordinary
            // ones, so the same key may occur in both lists.
            List<XElement> elements2 = xe_default.Elements(nameof(WatchAssistSpecialControl)).ToList();
            elements2.AddRange(xe_user.Elements(nameof(WatchAssistSpecialControl)));
            foreach (var key in elements2.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var watchAssistSpecialControl = new WatchAssistSpecialControl();
                XElement xElement_Control_user = xe_user.Elements(nameof(WatchAssistSpecialControl)).FirstOrDefault(e => e.Attribute("Identity").Value == key);
                XElement xElement_Control_default = xe_default.Elements(nameof(WatchAssistSpecialControl)).FirstOrDefault(e => e.Attribute("Identity").Value == key);
                watchAssistSpecialControl.ImportMergedConfig(xElement_Control_default, xElement_Control_user);
                _watchAssistSpecialControls.Add(watchAssistSpecialControl);
            }
        }


        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {

            // Sets the flag on this group only; the controls inside keep their own IsUpdated
            // values.
            IsUpdated = updated;
        }

        public WatchAssistItemControlsTitle Clone()
        {
            // Each control is cloned into a new list, so editing the copy's lists or controls
            // leaves this group untouched.
            List<WatchAssistControl> watchAssistControls = new List<WatchAssistControl>();


            foreach (var watchAssistControl in WatchAssistControls)
            {
                watchAssistControls.Add(watchAssistControl.Clone());
            }

            List<WatchAssistSpecialControl> watchAssistSpecialControls =
              new List<WatchAssistSpecialControl>();

            foreach (var watchAssistSpecialControl in WatchAssistSpecialControls)
            {
                watchAssistSpecialControls.Add(watchAssistSpecialControl.Clone());
            }


            // Assigning through the property setters leaves the clone with IsUpdated set to true.
            return new WatchAssistItemControlsTitle()
            {
                  Identity= Identity , Name = Name,Title = Title,
                  WatchAssistControls = watchAssistControls,
                  WatchAssistSpecialControls = watchAssistSpecialControls
            };
        }
        #endregion
    }
}
