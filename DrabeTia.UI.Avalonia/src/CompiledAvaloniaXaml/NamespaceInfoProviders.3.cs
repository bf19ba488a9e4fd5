/*
 * Builds the visual tree of a spinner control template in two mirrored layouts, and exposes XML
 * namespace mappings to the markup runtime. Each builder makes a markup context tied to the
 * ButtonSpinner.xaml resource. It then creates a Border whose look is bound to the templated
 * control, and a two-column Grid inside it holding a content presenter and a two-row grid of
 * repeat buttons. Parts are registered in the context's name scope under fixed names so the
 * templated control can look them up. Every BeginInit is matched by an EndInit, closed from the
 * innermost element outward before the root Border is returned.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        /// <summary>
        /// Content in the stretching left column, increase and decrease buttons stacked in an
        /// auto-sized right column.
        /// </summary>
        private class ButtonSpinnerRightTemplateBuilder
        {
            /// <summary>
            /// Returns the root Border as object. A null provider is accepted; the root-object
            /// lookup is just skipped.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { AvaloniaXamlRuntime.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ButtonSpinner.xaml");
                // Without a provider, or when it offers no IRootObjectProvider, RootObject keeps
                // the context's default and the tree is still built.
                if (serviceProvider != null)
                {
                    var rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider));
                    if (rootProvider != null)
                        context.RootObject = (Styles)((IRootObjectProvider)rootProvider).RootObject;
                }

                // TemplateBinding reads sourceProperty from whichever control the template is
                // applied to, so each call links a part's property to the live value on that
                // control rather than copying it once.
                void BindTemplate(IAvaloniaObject target, AvaloniaProperty targetProperty, AvaloniaProperty sourceProperty)
                {
                    IBinding binding = new TemplateBinding(sourceProperty).ProvideValue();
                    AvaloniaObjectExtensions.Bind(target, targetProperty, binding, null);
                }

                var border = new Border();
                // The Border is set as the intermediate root before any child is built, so the
                // context can hand it out while the rest of the tree is still under construction.
                context.IntermediateRoot = border;
                // BeginInit defers initialization until the matching EndInit near the end of
                // Build; removing either side leaves the element half-initialized.
                border.BeginInit();
                border.Name = "border";
                // Registering in the context's name scope is what makes a name findable from the
                // templated control; setting Name alone does not add it to that scope.
                context.AvaloniaNameScope.Register("border", border);
                BindTemplate(border, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
                BindTemplate(border, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                BindTemplate(border, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                BindTemplate(border, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);
                BindTemplate(border, Layoutable.HorizontalAlignmentProperty, Layoutable.HorizontalAlignmentProperty);
                BindTemplate(border, Layoutable.VerticalAlignmentProperty, Layoutable.VerticalAlignmentProperty);

                var grid = new Grid();
                grid.BeginInit();
                border.Child = grid;
                // The star column takes whatever width the auto column leaves. For a 100-wide
                // spinner whose buttons need 20, content gets 80 and the buttons 20.
                var columns = new ColumnDefinitions();
                columns.Capacity = 2;
                columns.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
                columns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                grid.ColumnDefinitions = columns;

                var contentPresenter = new ContentPresenter();
                contentPresenter.BeginInit();
                grid.Children.Add(contentPresenter);
                // The PART_ names are the keys the control uses to find its parts. Renaming either
                // the Name or the registered string breaks that lookup.
                contentPresenter.Name = "PART_ContentPresenter";
                context.AvaloniaNameScope.Register("PART_ContentPresenter", contentPresenter);
                Grid.SetColumn(contentPresenter, 0);
                BindTemplate(contentPresenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
                BindTemplate(contentPresenter, ContentPresenter.ContentProperty, ContentControl.ContentProperty);
                BindTemplate(contentPresenter, ContentPresenter.HorizontalContentAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
                BindTemplate(contentPresenter, ContentPresenter.VerticalContentAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
                // Padding reaches the presenter as well as the Border margin above, so a change to
                // the control's Padding moves both.
                BindTemplate(contentPresenter, ContentPresenter.PaddingProperty, TemplatedControl.PaddingProperty);
                contentPresenter.EndInit();

                var spinnerGrid = new Grid();
                spinnerGrid.BeginInit();
                grid.Children.Add(spinnerGrid);
                Grid.SetColumn(spinnerGrid, 1);
                // Two equal star rows split the button column's height evenly. A 30-high spinner
                // gives each RepeatButton 15.
                var rows = new RowDefinitions();
                rows.Capacity = 2;
                rows.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
                rows.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
                spinnerGrid.RowDefinitions = rows;
                // When ShowButtonSpinner is false the button grid is hidden, and since the column
                // is Auto it shrinks so the content can take the full width.
                BindTemplate(spinnerGrid, Visual.IsVisibleProperty, ButtonSpinner.ShowButtonSpinnerProperty);

                var increaseButton = new RepeatButton();
                increaseButton.BeginInit();
                spinnerGrid.Children.Add(increaseButton);
                // Row 0 is the top half, so increase always sits above decrease in this layout.
                Grid.SetRow(increaseButton, 0);
                increaseButton.Name = "PART_IncreaseButton";
                context.AvaloniaNameScope.Register("PART_IncreaseButton", increaseButton);
                increaseButton.EndInit();

                var decreaseButton = new RepeatButton();
                decreaseButton.BeginInit();
                spinnerGrid.Children.Add(decreaseButton);
                Grid.SetRow(decreaseButton, 1);
                decreaseButton.Name = "PART_DecreaseButton";
                context.AvaloniaNameScope.Register("PART_DecreaseButton", decreaseButton);
                decreaseButton.EndInit();

                // Closing order runs inner to outer: buttons and presenter are already ended, then
                // the spinner grid, the main grid and finally the Border.
                spinnerGrid.EndInit();
                grid.EndInit();
                border.EndInit();
                return border;
            }
        }

        /// <summary>
        /// Same parts, bindings and names as the right-hand builder, but the button column comes
        /// first and the content fills the rest.
        /// </summary>
        private class ButtonSpinnerLeftTemplateBuilder
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { AvaloniaXamlRuntime.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ButtonSpinner.xaml");
                if (serviceProvider != null)
                {
                    var rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider));
                    if (rootProvider != null)
                        context.RootObject = (Styles)((IRootObjectProvider)rootProvider).RootObject;
                }

                void BindTemplate(IAvaloniaObject target, AvaloniaProperty targetProperty, AvaloniaProperty sourceProperty)
                {
                    IBinding binding = new TemplateBinding(sourceProperty).ProvideValue();
                    AvaloniaObjectExtensions.Bind(target, targetProperty, binding, null);
                }

                var border = new Border();
                context.IntermediateRoot = border;
                border.BeginInit();
                border.Name = "border";
                context.AvaloniaNameScope.Register("border", border);
                BindTemplate(border, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
                BindTemplate(border, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                BindTemplate(border, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                BindTemplate(border, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);
                BindTemplate(border, Layoutable.HorizontalAlignmentProperty, Layoutable.HorizontalAlignmentProperty);
                BindTemplate(border, Layoutable.VerticalAlignmentProperty, Layoutable.VerticalAlignmentProperty);

                var grid = new Grid();
                grid.BeginInit();
                border.Child = grid;
                var columns = new ColumnDefinitions();
                columns.Capacity = 2;
                // Column order is reversed from the right-hand builder: Auto buttons on the left,
                // star content on the right.
                columns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                columns.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
                grid.ColumnDefinitions = columns;

                var spinnerGrid = new Grid();
                spinnerGrid.BeginInit();
                // The spinner grid is added to Children before the presenter here. Placement still
                // comes only from Grid.SetColumn, not from the order in Children.
                grid.Children.Add(spinnerGrid);
                Grid.SetColumn(spinnerGrid, 0);
                var rows = new RowDefinitions();
                rows.Capacity = 2;
                rows.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
                rows.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
                spinnerGrid.RowDefinitions = rows;
                // As in the other layout, hiding the buttons collapses the Auto column to zero
                // width and leaves column 1 for the content.
                BindTemplate(spinnerGrid, Visual.IsVisibleProperty, ButtonSpinner.ShowButtonSpinnerProperty);

                var increaseButton = new RepeatButton();
                increaseButton.BeginInit();
                spinnerGrid.Children.Add(increaseButton);
                Grid.SetRow(increaseButton, 0);
                increaseButton.Name = "PART_IncreaseButton";
                context.AvaloniaNameScope.Register("PART_IncreaseButton", increaseButton);
                increaseButton.EndInit();

                var decreaseButton = new RepeatButton();
                decreaseButton.BeginInit();
                spinnerGrid.Children.Add(decreaseButton);
                Grid.SetRow(decreaseButton, 1);
                decreaseButton.Name = "PART_DecreaseButton";
                context.AvaloniaNameScope.Register("PART_DecreaseButton", decreaseButton);
                decreaseButton.EndInit();

                spinnerGrid.EndInit();

                var contentPresenter = new ContentPresenter();
                contentPresenter.BeginInit();
                grid.Children.Add(contentPresenter);
                contentPresenter.Name = "PART_ContentPresenter";
                context.AvaloniaNameScope.Register("PART_ContentPresenter", contentPresenter);
                // Column 1 is the star column in this layout; leaving the presenter at column 0
                // would overlap it with the buttons.
                Grid.SetColumn(contentPresenter, 1);
                BindTemplate(contentPresenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
                BindTemplate(contentPresenter, ContentPresenter.ContentProperty, ContentControl.ContentProperty);
                BindTemplate(contentPresenter, ContentPresenter.HorizontalContentAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
                BindTemplate(contentPresenter, ContentPresenter.VerticalContentAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
                BindTemplate(contentPresenter, ContentPresenter.PaddingProperty, TemplatedControl.PaddingProperty);
                contentPresenter.EndInit();

                grid.EndInit();
                // The Border is ended last because it was begun first, keeping BeginInit and
                // EndInit nested.
                border.EndInit();
                return border;
            }
        }

        public partial class XmlNamespaceInfoProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Backing store for XmlNamespaces, keyed by namespace string, each key mapping to a
            /// list of namespace info entries. Nothing in this class assigns it, so it stays null
            /// until set from outside.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;

            /// <summary>
            /// Shared instance field. It is a plain public static, so it stays null until something
            /// assigns it, and any code can replace it.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
            {
                // Returns the stored dictionary itself, so callers see the same object and, before
                // it is set, get null.
                get { return _services; }
            }
        }
    }
}
