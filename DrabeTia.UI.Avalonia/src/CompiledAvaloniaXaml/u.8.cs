/*
 * Builds two reusable Avalonia control templates in code: one for a list box and one for its
 * items. Each static property is initialized once, and its lambda builds a fresh visual tree
 * whenever a control applies the template. Named parts are registered in the template's name
 * scope. Template bindings keep each part in step with the templated control's properties, so
 * changing a property on the list box or item flows into the generated tree.
 */
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;

namespace CompiledAvaloniaXaml
{
    internal partial class u
    {
        /// <summary>
        /// The control parameter goes unused; every link to the ListBox comes from template
        /// bindings, which resolve against the templated parent. The tree built is Border, then
        /// ScrollViewer, then ItemsPresenter.
        /// </summary>
        public static FuncControlTemplate<ListBox> ListBoxTemplate { get; } = new FuncControlTemplate<ListBox>((control, scope) =>
        {
            // Registering each part in the scope lets the owning control find it by name once the
            // template is applied.
            var obj = new Avalonia.Controls.Border { Name = "border" }.RegisterInNameScope(scope);
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Border.BorderBrushProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Border.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());

            // Background is bound here rather than on the border, so the fill is painted inside
            // the border's thickness.
            var scrollViewer = new Avalonia.Controls.ScrollViewer { Name = "PART_ScrollViewer" }.RegisterInNameScope(scope);
            obj.Child = scrollViewer;
            Avalonia.AvaloniaObjectExtensions.Bind(scrollViewer, Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(scrollViewer, Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(scrollViewer, Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty).ProvideValue());

            var itemsPresenter = new Avalonia.Controls.Presenters.ItemsPresenter { Name = "PART_ItemsPresenter" }.RegisterInNameScope(scope);
            // Making the presenter the scroll content means the generated items scroll, while the
            // border stays fixed around them.
            scrollViewer.Content = itemsPresenter;
            Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ItemsControl.ItemsProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsPanelProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemTemplateProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ItemsControl.ItemTemplateProperty).ProvideValue());
            // The presenter takes no padding of its own, so the list's Padding becomes the
            // presenter's Margin inside the scrolling area. A Padding of 4 leaves 4 units between
            // the scroll viewer's edge and the items.
            Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, Avalonia.Layout.Layoutable.MarginProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
            // Passing VirtualizationMode through lets the setting on the ListBox decide how the
            // presenter creates item containers.
            Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, Avalonia.Controls.Presenters.ItemsPresenter.VirtualizationModeProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ListBox.VirtualizationModeProperty).ProvideValue());

            // The border is the root, so it becomes the templated control's single visual child.
            return obj;
        });

        /// <summary>
        /// An item is a single ContentPresenter, which draws its own background and border, so no
        /// separate Border element is needed.
        /// </summary>
        public static FuncControlTemplate<ListBoxItem> ListBoxItemTemplate { get; } = new FuncControlTemplate<ListBoxItem>((control, scope) =>
        {
            var obj = new Avalonia.Controls.Presenters.ContentPresenter { Name = "PART_ContentPresenter" }.RegisterInNameScope(scope);
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.ContentControl.ContentProperty).ProvideValue());
            Avalonia.AvaloniaObjectExtensions.Bind(obj, Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new Avalonia.Data.TemplateBinding(
                    Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
            // Both alignments are set to fixed values rather than bound. Item content therefore
            // fills the whole item area, whatever content alignment the ListBoxItem itself sets.
            obj.VerticalContentAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
            obj.HorizontalContentAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;

            // The presenter is returned as the item's root visual.
            return obj;
        });
    }
}
