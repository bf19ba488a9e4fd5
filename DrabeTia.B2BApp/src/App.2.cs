/*
 * Abstract Avalonia application base whose Initialize first loads shared theme styles and resource
 * dictionaries, then registers the product object supplied by the concrete subclass as the
 * process-wide product. After that it loads that product's XML configuration and window icon,
 * hooks ReactiveUI suspension to the application lifetime and registers the code-page encoding
 * provider. The order matters: the configuration and icon paths come from B2BProduct.Current, so
 * the product must be registered before they are read. RegisterServices binds a custom font
 * manager ahead of the base service registration.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using Privotec.Core.Protocols;
using ReactiveUI;
using System;
using System.IO;
using System.Text;

namespace DrabeTia.B2BApp
{
    /// <summary>
    /// Concrete subclasses only supply the product object; Program creates one of them by
    /// reflection from a type name.
    /// </summary>
    abstract class App : Application
    {
        /// <summary>
        /// Called once from Initialize; the returned product becomes B2BProduct.Current only if no
        /// product was registered before.
        /// </summary>
        protected abstract B2BProduct GetSpecialProduct();

        /// <summary>
        /// Program sets this from Resources.xml right after creating the instance, so it already
        /// holds its value when Initialize runs.
        /// </summary>
        public bool IsPreRelease { get; set; }

        public virtual string ProductTypeName { get; protected set; }

        /// <summary>
        /// Static and null until Initialize has loaded the icon, so windows created earlier cannot
        /// use it.
        /// </summary>
        public static WindowIcon WindowIcon { get; private set; }

        public override void Initialize()
        {
            SetStyles();
            SetResources();
            
            // Must precede the next two lines because both read B2BProduct.Current; if a product
            // was already registered, the one returned here is ignored.
            B2BProduct.InitializedProduct(GetSpecialProduct());
            ProductConfigB2B.Current.Init(B2BProduct.Current.ProductXmlPath);

            // For a base directory C:\App\ this loads C:\App\res\ProductRes\Privotec.App.ico.
            WindowIcon = StringExtensions.LoadWindowIconByUrl(Path.Combine(B2BProduct.Current.B2BResourcesPath, "Privotec.App.ico"));

            var suspension = new AutoSuspendHelper(ApplicationLifetime);
            // ReactiveUI's DummySuspensionDriver neither saves nor loads state, so suspend/resume
            // runs through the lifetime without persisting anything.
            RxApp.SuspensionHost.SetupDefaultSuspendResume(new DummySuspensionDriver());
            suspension.OnFrameworkInitializationCompleted();
            
            //初始化编码方式
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// The font manager binding is made before base.RegisterServices runs.
        /// </summary>
        public override void RegisterServices()
        {
            AvaloniaLocator.CurrentMutable.Bind<Avalonia.Platform.IFontManagerImpl>().ToConstant(new FontManagerImpl()); //实现字体类
            base.RegisterServices();
        }

        /// <summary>
        /// Every include shares the same base URI and gives an absolute avares Source in the UI
        /// assembly. Order matters: where two includes set the same property with equal selectors,
        /// the later one applies, so ColorsDark comes after Default.
        /// </summary>
        private void SetStyles()
        {
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/DataGrid.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/Default.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/ColorsDark.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/FocusAdorner.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TextBlock.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ItemsControl.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ListBox.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ListBoxItem.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/Button.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/Window.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TabItem.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TabControl.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TextBox.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ContextMenu.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/MenuItem.xaml")
            });
        }

        /// <summary>
        /// Merges icon geometries, drawings and converter dictionaries from the UI assembly, then
        /// the app's own converter dictionary, into the application resources used by resource
        /// lookups.
        /// </summary>
        private void SetResources()
        {
            Resources.MergedDictionaries.Add(new ResourceInclude
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Svgs/GeometryGroup.xaml")
            });
            Resources.MergedDictionaries.Add(new ResourceInclude
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Resources/PrivotecConversRes.axaml")
            });
            Resources.MergedDictionaries.Add(new ResourceInclude
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Svgs/DrawingImage.xaml")
            });
            Resources.MergedDictionaries.Add(new ResourceInclude
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Svgs/DrawingGroup.xaml")
            });
            Resources.MergedDictionaries.Add(new ResourceInclude
            {
                Source = new Uri("avares://DrabeTia.B2BApp/B2BBase/Converter/PrivotecB2BConversRes.axaml")
            });
        }
    }
}
