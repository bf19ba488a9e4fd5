/*
 * A plain pairing of a display name with an arbitrary tag object.
 */
using Avalonia.Media;
using System.Runtime;

namespace DrabeTia.Glue
{
        public class PrivotecPopupTagMode
        {

            public object Tag { get; set; }
            public string Name { get; set; }
        }
    
}
