/*
 * Pairs a window type, looked up by name through reflection, with the two scaling field names
 * listed for it.
 */
using System;
using System.Collections.Generic;
using DrabeTia.Util.Platform;
using System.Reflection;
using System.Linq;
using Avalonia.Controls;

namespace DrabeTia.Util.Platform
{
    public class OsxField : ICurrentOSFiled
    {
        public OsxField()
        {
            CurrentOSScalingFields = new List<string>() { "_scalingOverride", "_scaling" };
            // Assembly.Load throws when the named assembly cannot be loaded. If no type has that
            // name, CurrntOSType is left null.
            var asms = Assembly.Load("Avalonia.Native");
            CurrntOSType = asms.GetTypes().FirstOrDefault(it => it.Name.Equals("WindowImpl"));
        }

        public Type CurrntOSType { get; private set; }

        public List<string> CurrentOSScalingFields { get; private set; }
    }
}
