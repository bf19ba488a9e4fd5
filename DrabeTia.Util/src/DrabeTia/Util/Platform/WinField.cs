/*
 * Pairs the window type, found by name through reflection, with the single scaling field name
 * listed for it.
 */
using System;
using System.Collections.Generic;
using DrabeTia.Util.Platform;
using System.Reflection;
using System.Linq;
using Avalonia.Controls;

namespace  DrabeTia.Util.Platform
{
    public class WinField : ICurrentOSFiled
    {
        public WinField()
        {
            CurrentOSScalingFields = new List<string>() { "_scaling" };
            // A failed load throws out of the constructor, and FirstOrDefault gives null when no
            // type matches.
            var asms = Assembly.Load("Avalonia.Win32");
            CurrntOSType = asms.GetTypes().FirstOrDefault(it => it.Name.Equals("WindowImpl"));
        }

        public Type CurrntOSType { get; private set; }

        public List<string> CurrentOSScalingFields { get; private set; }
    }
}
