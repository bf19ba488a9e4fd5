/*
 * Tells PlatformExtensions.InitScaling, for the X11 backend, which window type and which private
 * scaling field names to overwrite. The window type is found by loading the Avalonia.X11 assembly
 * by name.
 */
using System.Reflection;

namespace DrabeTia.Util.Platform
{
    /// <summary>
    /// x11 特殊操作
    /// </summary>
    public class X11Field : ICurrentOSFiled
    {
        public X11Field() {
            CurrentOSScalingFields = new List<string>() { "_scalingOverride","_scaling" };
            // FirstOrDefault leaves CurrntOSType null when no type named X11Window exists.
            CurrntOSType = Assembly.Load("Avalonia.X11").GetTypes()
                            .FirstOrDefault(it => it.Name.Equals("X11Window"));
        }

        public Type CurrntOSType
        {
            get;
            private set;
        }

        public List<string> CurrentOSScalingFields
        {
            get;
            private set;
        }
    }


}
