/*
 * Keeps an identified list of HandicapState entries and reads or writes them as one XML element
 * with one child per state. Imports append to HandicapStates without clearing it, so a second
 * import adds a second copy of every state. IsUpdated here reflects only this object's own flag,
 * not its children's. UpdatedMarkAs with Recursion pushes a flag down to every state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class HandicapStateConfig : IConfig<XElement>
    {
        public bool IsUpdated { get; set; }
        public string Identity { get; private set; }

        public List<HandicapState> HandicapStates { get; private set; } = new List<HandicapState>();

        public XElement ExportConfig()
        {
            XElement xe = new XElement(nameof(HandicapStateConfig), new XAttribute("Identity", Identity));
            foreach (var item in HandicapStates)
            {
                xe.Add(item.ExportConfig());
            }
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            var itemXes = xe.Elements(nameof(HandicapState));
            foreach (var item in itemXes)
            {
                HandicapState state = new HandicapState();
                state.ImportConfig(item);
                HandicapStates.Add(state);
            }

            // Identity is required; a missing attribute throws only after the states have already
            // been added.
            Identity = xe.Attribute("Identity").Value;
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            // Only default states are walked, so the defaults decide which states exist and in
            // what order, and a user state whose Identity matches no default is dropped. Every
            // user child needs an Identity attribute or the lookup throws.
            var itemXes = xe_default.Elements(nameof(HandicapState));
            foreach (var item in itemXes)
            {
                HandicapState state = new HandicapState();
                string identity = item.Attribute("Identity").Value;
                var state_user = xe_user.Elements(nameof(HandicapState)).FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                state.ImportMergedConfig(item, state_user);
                HandicapStates.Add(state);
            }

            // The user Identity wins when present.
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
            if (UpdateMethod.Recursion == method)
            {
                HandicapStates.ForEach(t => t.UpdatedMarkAs(updated , method));
            }
        }
    }
}
