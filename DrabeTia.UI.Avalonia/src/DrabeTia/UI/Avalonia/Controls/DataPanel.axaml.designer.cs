using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Chrome;
using Avalonia.Controls.Platform;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Metadata;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    
    public partial class DataPanel : PrivotecControl
    {
        internal global::Avalonia.Controls.Border border;
        public void InitializeComponent(bool loadXaml = true)
        {
            
            if (loadXaml) {
                AvaloniaXamlLoader.Load(this);
            }
            var nameScope = this.FindNameScope();
            border = nameScope?.Find<global::Avalonia.Controls.Border>("border");
        }
    }
}
