/*
 * Event arguments carrying a panel name and a Security instance.
 */
using System;
using DrabeTia.Glue;
using Privotec.Core;
namespace DrabeTia.Glue
{
    public class PrivotecTagButtonClickHandlerArgs : EventArgs
    {
        public String PanelName { get; set; }
        public Security Security { get; set; }
    }
}
