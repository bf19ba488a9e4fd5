/*
 * Builds two control templates in code, each through a static Build method that returns a new
 * element tree on every call. The panel template nests a Border, a two-column Grid, a ToggleButton
 * and a ContentPresenter, and binds each to properties of the templated control so that the toggle
 * and the expanded state stay in step. The focus template returns one dashed Rectangle. Every
 * element is wrapped in BeginInit and EndInit, and children finish initializing before their
 * parents do.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Media;

namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        private class ExpanderTemplateBuilder
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                // The scope is null when no provider or no registered scope is supplied; the ?.
                // calls then skip registration, though each part still gets its Name.
                var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;

                var border = new Border();
                border.BeginInit();
                border.Bind(Border.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));

                var grid = new Grid();
                grid.BeginInit();
                border.Child = grid;
                // The star column takes the width left after the auto column sizes to the toggle,
                // so at 300 wide with a 40-wide toggle the content gets 260.
                grid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(1, GridUnitType.Star),
                    new ColumnDefinition(0, GridUnitType.Auto),
                };

                var toggle = new ToggleButton();
                toggle.BeginInit();
                grid.Children.Add(toggle);
                toggle.Name = "PART_toggle";
                nameScope?.Register("PART_toggle", toggle);
                Grid.SetColumn(toggle, 1);
                toggle.Bind(ContentControl.ContentProperty, (IBinding)new TemplateBinding(HeaderedContentControl.HeaderProperty));
                // TwoWay lets a click on the toggle write IsExpanded back to the templated control
                // instead of only reflecting it.
                toggle.Bind(ToggleButton.IsCheckedProperty, (IBinding)new TemplateBinding(Expander.IsExpandedProperty) { Mode = BindingMode.TwoWay });
                toggle.EndInit();

                var presenter = new ContentPresenter();
                presenter.BeginInit();
                grid.Children.Add(presenter);
                presenter.Name = "PART_ContentPresenter";
                nameScope?.Register("PART_ContentPresenter", presenter);
                Grid.SetColumn(presenter, 0);
                presenter.Bind(Visual.IsVisibleProperty, (IBinding)new TemplateBinding(Expander.IsExpandedProperty));
                presenter.Bind(ContentPresenter.ContentTemplateProperty, (IBinding)new TemplateBinding(ContentControl.ContentTemplateProperty));
                presenter.Bind(ContentPresenter.ContentProperty, (IBinding)new TemplateBinding(ContentControl.ContentProperty));
                presenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, (IBinding)new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty));
                presenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, (IBinding)new TemplateBinding(ContentControl.VerticalContentAlignmentProperty));
                presenter.Bind(ContentPresenter.PaddingProperty, (IBinding)new TemplateBinding(TemplatedControl.PaddingProperty));
                presenter.EndInit();

                // The Grid closes only after both children close, and the Border closes last.
                grid.EndInit();
                border.EndInit();
                return border;
            }
        }

        private class FocusAdornerTemplateBuilder
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                var rectangle = new Rectangle();
                rectangle.BeginInit();
                rectangle.Stroke = Brushes.Black;
                rectangle.StrokeThickness = 1;
                // The pattern is one unit of dash and two units of gap, scaled by StrokeThickness,
                // so at thickness 1 it draws a one-pixel dash and a two-pixel gap.
                rectangle.StrokeDashArray = new AvaloniaList<double> { 1, 2 };
                rectangle.Margin = new Thickness(1, 1, 1, 1);
                rectangle.EndInit();
                return rectangle;
            }
        }
    }
}
