/*
 * Builds the visual tree for a tabbed panel's template, and holds the tables that map markup
 * prefixes to CLR namespaces and assemblies. TabControlTemplateBuilder.Build sets up a context
 * that points at StyleNamespaceInfoProvider.Singleton. It then takes the root Styles object from
 * the caller's services and assembles a Border, then a Grid, then two presenters, binding each one
 * to the owning panel. Each namespace provider keeps one read-only dictionary, built once by a
 * static constructor and shared through its Singleton field. Build reads
 * StyleNamespaceInfoProvider.Singleton, so that table exists before the first template is
 * produced.
 */
namespace CompiledAvaloniaXaml
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Avalonia;
	using Avalonia.Markup.Xaml;
	using Avalonia.Markup.Xaml.XamlIl.Runtime;
	using Avalonia.Controls;
	using Avalonia.Data;
	using Avalonia.Layout;
	using Avalonia.Styling;
	using Avalonia.Controls.Primitives;
	using Avalonia.Controls.Presenters;

internal partial class NamespaceInfoProviders
{
    /// <summary>
    /// Turns the TabControl.xaml resource into live controls without parsing markup at run time.
    /// Each call returns a fresh tree, so every panel that uses the template gets its own parts.
    /// </summary>
    private class TabControlTemplateBuilder
    {
        /// <summary>
        /// Returns a Border that holds a two-row Grid: the tab headers sit in the top row and the
        /// selected content in the bottom row. The serviceProvider may be null; the tree is still
        /// built, but the context then has no RootObject.
        /// </summary>
        public static object Build(IServiceProvider serviceProvider)
        {
            // The context carries the namespace table and the resource URI into the markup
            // runtime. It also owns the name scope where the two named parts are registered
            // further down, so it must exist before any control is created.
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { StyleNamespaceInfoProvider.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/TabControl.xaml");
            if (serviceProvider != null)
            {
                // A missing IRootObjectProvider is allowed: RootObject is then left unset and
                // building goes on.
                object service = serviceProvider.GetService(typeof(IRootObjectProvider));
                if (service != null)
                {
                    // The cast needs the root object to be a Styles instance; any other root type
                    // throws InvalidCastException here, before any control is created.
                    context.RootObject = (Styles)((IRootObjectProvider)service).RootObject;
                }
            }

            // The Border is the outermost element and the object that Build returns, so the
            // border, alignment and margin of the whole template start here.
            var border = new Border();
            // IntermediateRoot is set before the children are built, so the context already knows
            // the top of the tree while nested elements are being created and bound.
            context.IntermediateRoot = border;
            ((ISupportInitialize)border).BeginInit();
            // A TemplateBinding is one-way from the panel that owns the template: setting
            // BorderBrush on the panel, now or later, repaints this Border.
            border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue(), null);
            // The thickness taken from the panel is drawn inside the Border, so it also shrinks
            // the space left for the Grid below.
            border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
            // The Border copies the panel's own alignment instead of always stretching, so a panel
            // set to Left or Top keeps that placement when its template is applied.
            border.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(Layoutable.HorizontalAlignmentProperty).ProvideValue(), null);
            // The same holds on the vertical axis: the Border takes the panel's VerticalAlignment,
            // and it changes whenever that property changes.
            border.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(Layoutable.VerticalAlignmentProperty).ProvideValue(), null);

            // The Grid starts its BeginInit before it is attached and finishes its EndInit only
            // after both presenters. Each element's init calls close before its parent's, so the
            // nesting order must be kept.
            var grid = new Grid();
            ((ISupportInitialize)grid).BeginInit();
            // Setting Child attaches the Grid to the Border before the rows and presenters are
            // added, so every later addition lands in a tree that is already connected.
            border.Child = grid;
            // The header row is fixed at 20 pixels and does not grow with the header content.
            // Taller headers are clipped or overlap, depending on the panel that lays them out.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Pixel) });
            // The star row takes all the height the header row leaves. For example, a
            // 300-pixel-tall panel with no border thickness gives 20 pixels to the headers and 280
            // to the content.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // This presenter creates one header for each item in the panel's Items collection. It
            // is the only part placed in the header row.
            var itemsPresenter = new ItemsPresenter();
            ((ISupportInitialize)itemsPresenter).BeginInit();
            // Children are added in document order, so the header presenter comes before the
            // content host among the Grid's children. The row numbers, not this order, decide
            // where each part sits.
            grid.Children.Add(itemsPresenter);
            // Row 0 is the 20-pixel strip, which is what limits the header height.
            Grid.SetRow(itemsPresenter, 0);
            // The PART_ItemsPresenter name must be kept exactly: the tabbed panel finds this part
            // by name, so renaming it breaks that lookup.
            itemsPresenter.Name = "PART_ItemsPresenter";
            // Registering the part in the context's name scope is what lets a lookup by name find
            // it. Setting Name alone is not enough, and registering the same name twice in one
            // scope is not allowed.
            context.AvaloniaNameScope.Register("PART_ItemsPresenter", itemsPresenter);
            // Items come live from the panel, so adding or removing a tab updates the header strip
            // without rebuilding the template.
            itemsPresenter.Bind(ItemsPresenterBase.ItemsProperty, new TemplateBinding(ItemsControl.ItemsProperty).ProvideValue(), null);
            // The panel's ItemsPanel decides how the headers are arranged, for example side by
            // side or stacked, inside the fixed-height row.
            itemsPresenter.Bind(ItemsPresenterBase.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty).ProvideValue(), null);
            // The panel's ItemTemplate shapes each header. Its EndInit is called right after these
            // bindings, so the presenter initializes with all three already in place.
            itemsPresenter.Bind(ItemsPresenterBase.ItemTemplateProperty, new TemplateBinding(ItemsControl.ItemTemplateProperty).ProvideValue(), null);
            ((ISupportInitialize)itemsPresenter).EndInit();

            // This presenter shows only the content of the selected tab; the content of the other
            // tabs is not placed in the tree through this host.
            var contentPresenter = new ContentPresenter();
            ((ISupportInitialize)contentPresenter).BeginInit();
            // Added second, after the header presenter, so it is the last child of the Grid.
            grid.Children.Add(contentPresenter);
            // Row 1 is the star row, so the selected content gets all the height that remains
            // below the headers.
            Grid.SetRow(contentPresenter, 1);
            // The PART_SelectedContentHost name must be kept exactly, for the same reason as the
            // header part: the panel finds this host by name.
            contentPresenter.Name = "PART_SelectedContentHost";
            // Registered in the same name scope as the header part, so the two names must stay
            // different.
            context.AvaloniaNameScope.Register("PART_SelectedContentHost", contentPresenter);
            // The panel's Padding becomes the content host's margin, so the selected content is
            // inset by that amount inside the content row.
            contentPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue(), null);
            // The content host reads the panel's HorizontalContentAlignment, not its
            // HorizontalAlignment, so content can be placed inside the row apart from where the
            // whole panel sits.
            contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(TabControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
            // The same split holds vertically: VerticalContentAlignment places the selected
            // content within the star row.
            contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(TabControl.VerticalContentAlignmentProperty).ProvideValue(), null);
            // Content follows SelectedContent, so changing the selected tab swaps what this host
            // shows. Whatever that property holds, including null, is passed through unchanged.
            contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(TabControl.SelectedContentProperty).ProvideValue(), null);
            // The template for the selected content comes from the panel and is updated along with
            // the content when the selection changes.
            contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(TabControl.SelectedContentTemplateProperty).ProvideValue(), null);
            ((ISupportInitialize)contentPresenter).EndInit();

            ((ISupportInitialize)grid).EndInit();
            ((ISupportInitialize)border).EndInit();
            // Returned only after every EndInit has run, so the caller gets a tree whose bindings
            // and named parts are all set up.
            return border;
        }
    }

    public partial class DefaultNamespaceInfoProvider2 : IAvaloniaXamlIlXmlNamespaceInfoProvider
    {
        /// <summary>
        /// Fills the same kind of prefix table as StyleNamespaceInfoProvider, with identical
        /// entries. The two are separate objects, so an edit to one table must be made in the other
        /// as well to keep them consistent.
        /// </summary>
        public DefaultNamespaceInfoProvider2()
        {
        // Each dictionary value is a List exposed as IReadOnlyList, so readers that use the
        // interface cannot add or remove entries.
        _services = new global::System.Collections.Generic.Dictionary<global::System.String, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>
                  {
                      { "", new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                            {
                                // Each entry pairs a CLR namespace with the assembly that holds
                                // it. A namespace spread across several assemblies therefore
                                // appears once per assembly, as Avalonia, Avalonia.Animation and
                                // Avalonia.Controls do further down.
                                new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   // The ClrNamespace and ClrAssemblyName values must match real
                                   // namespace and assembly names exactly, since they are plain
                                   // strings with nothing to check them when written.
                                   ClrNamespace="Avalonia.Animation",
                                   ClrAssemblyName="Avalonia.Animation",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Animation.Easings",
                                   ClrAssemblyName="Avalonia.Animation",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Animation.Animators",
                                   ClrAssemblyName="Avalonia.Animation",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Data.Converters",
                                   ClrAssemblyName="Avalonia.Base",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Embedding",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Presenters",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Primitives",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Shapes",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Templates",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Notifications",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Chrome",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Input",
                                   ClrAssemblyName="Avalonia.Input",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Input.GestureRecognizers",
                                   ClrAssemblyName="Avalonia.Input",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Layout",
                                   ClrAssemblyName="Avalonia.Layout",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Data",
                                   ClrAssemblyName="Avalonia.Markup",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Data",
                                   ClrAssemblyName="Avalonia.Markup",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Xaml.MarkupExtensions",
                                   ClrAssemblyName="Avalonia.Markup.Xaml",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Xaml.Styling",
                                   ClrAssemblyName="Avalonia.Markup.Xaml",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Xaml.Templates",
                                   ClrAssemblyName="Avalonia.Markup.Xaml",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls",
                                   ClrAssemblyName="Avalonia.Styling",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.LogicalTree",
                                   ClrAssemblyName="Avalonia.Styling",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Styling",
                                   ClrAssemblyName="Avalonia.Styling",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Themes.Fluent",
                                   ClrAssemblyName="Avalonia.Themes.Fluent",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Animation",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Media",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Media.Imaging",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Media.Transformation",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Xaml.Interactions",
                                   ClrAssemblyName="Avalonia.Xaml.Interactions",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Xaml.Interactions.Core",
                                   ClrAssemblyName="Avalonia.Xaml.Interactions",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Xaml.Interactivity",
                                   ClrAssemblyName="Avalonia.Xaml.Interactivity",

                               }
                               ,
                            }
                             }                     ,
                     { "x", new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                                          {
                                          }
                     },
                 };
        }
        /// <summary>
        /// A static constructor runs once per type, before the first access to a static member, so
        /// every reader of Singleton shares one instance and the table is built only once.
        /// </summary>
        static DefaultNamespaceInfoProvider2() => Singleton = new DefaultNamespaceInfoProvider2();
    }

    /// <summary>
    /// Supplies the table that Build hands to the template context, so type names in the TabControl
    /// styles are resolved through this list.
    /// </summary>
    public class StyleNamespaceInfoProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
    {
        /// <summary>
        /// Holds the table built in the constructor. XmlNamespaces returns this same dictionary
        /// every time, so all readers share one object.
        /// </summary>
        internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
        /// <summary>
        /// Created by the static constructor before Build can read it, so Build always gets a built
        /// table.
        /// </summary>
        public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

        /// <summary>
        /// Virtual, so a subclass can expose a different table without changing the field. Here it
        /// returns the stored dictionary itself.
        /// </summary>
        public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;

        /// <summary>
        /// Builds the dictionary once per instance. Only one instance is normally made, through the
        /// static constructor.
        /// </summary>
        public StyleNamespaceInfoProvider()
        {
        // The key "x" maps to an empty list, so looking up that prefix finds the key but yields no
        // CLR namespaces.
        _services = new global::System.Collections.Generic.Dictionary<global::System.String, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>
                  {
                      { "", new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                            {
                                // The entry list is the same, entry for entry, as the one in
                                // DefaultNamespaceInfoProvider2, duplicate namespaces across
                                // assemblies included.
                                new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   // As in the other table, a namespace listed under two
                                   // assemblies, such as Avalonia.Animation under both
                                   // Avalonia.Animation and Avalonia.Visuals, takes one entry per
                                   // assembly.
                                   ClrNamespace="Avalonia.Animation",
                                   ClrAssemblyName="Avalonia.Animation",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Animation.Easings",
                                   ClrAssemblyName="Avalonia.Animation",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Animation.Animators",
                                   ClrAssemblyName="Avalonia.Animation",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Data.Converters",
                                   ClrAssemblyName="Avalonia.Base",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Embedding",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Presenters",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Primitives",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Shapes",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Templates",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Notifications",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls.Chrome",
                                   ClrAssemblyName="Avalonia.Controls",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Input",
                                   ClrAssemblyName="Avalonia.Input",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Input.GestureRecognizers",
                                   ClrAssemblyName="Avalonia.Input",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Layout",
                                   ClrAssemblyName="Avalonia.Layout",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Data",
                                   ClrAssemblyName="Avalonia.Markup",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Data",
                                   ClrAssemblyName="Avalonia.Markup",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Xaml.MarkupExtensions",
                                   ClrAssemblyName="Avalonia.Markup.Xaml",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Xaml.Styling",
                                   ClrAssemblyName="Avalonia.Markup.Xaml",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Markup.Xaml.Templates",
                                   ClrAssemblyName="Avalonia.Markup.Xaml",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Controls",
                                   ClrAssemblyName="Avalonia.Styling",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.LogicalTree",
                                   ClrAssemblyName="Avalonia.Styling",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Styling",
                                   ClrAssemblyName="Avalonia.Styling",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Themes.Fluent",
                                   ClrAssemblyName="Avalonia.Themes.Fluent",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Animation",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Media",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Media.Imaging",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Media.Transformation",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia",
                                   ClrAssemblyName="Avalonia.Visuals",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Xaml.Interactions",
                                   ClrAssemblyName="Avalonia.Xaml.Interactions",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Xaml.Interactions.Core",
                                   ClrAssemblyName="Avalonia.Xaml.Interactions",

                               }
                               ,                                 new AvaloniaXamlIlXmlNamespaceInfo
                               {
                                   ClrNamespace="Avalonia.Xaml.Interactivity",
                                   ClrAssemblyName="Avalonia.Xaml.Interactivity",

                               }
                               ,
                            }
                             }                     ,
                     { "x", new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                                          {
                                          }
                     },
                 };
        }
        /// <summary>
        /// Runs before Build first reads Singleton, so the whole table is built on first use of
        /// this type.
        /// </summary>
        static StyleNamespaceInfoProvider() => Singleton = new StyleNamespaceInfoProvider();
    }

    public partial class EmptyNamespaceInfoProvider2 : IAvaloniaXamlIlXmlNamespaceInfoProvider
    {
        /// <summary>
        /// Same shape as the field in StyleNamespaceInfoProvider: a prefix mapped to a list of
        /// namespace and assembly pairs.
        /// </summary>
        internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
        /// <summary>
        /// Typed as the interface, so readers see only XmlNamespaces and not the internal field.
        /// </summary>
        public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

        /// <summary>
        /// Returns the stored dictionary as it is, without copying it.
        /// </summary>
        public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
    }
}
}
