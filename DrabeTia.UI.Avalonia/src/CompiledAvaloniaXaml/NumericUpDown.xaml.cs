/*
 * Builds the template tree for a numeric up/down field and returns its root. A ButtonSpinner is
 * the outer frame, and a TextBox sits inside it as its content. Both parts are registered by name
 * in the template's name scope. Most of their looks and state come from the owning control through
 * TemplateBinding. Setup is nested: the spinner's BeginInit comes first and its EndInit comes
 * last, with the text box's whole setup in between.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using System;

namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        private class NumericUpDownTemplateBuilder
        {
            public static object Build(IServiceProvider provider)
            {
                // The name scope from the provider is where both named parts are registered, so
                // the owning control can look them up later.
                var nameScope = provider?.GetService(typeof(INameScope)) as INameScope;

                var spinner = new ButtonSpinner();
                spinner.BeginInit();
                spinner.Name = "PART_Spinner";
                // The "PART_" names are how the owning control finds these parts, so they must
                // stay exactly as written.
                nameScope.Register("PART_Spinner", spinner);
                spinner.Bind(TemplatedControl.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                spinner.Bind(TemplatedControl.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                spinner.Bind(TemplatedControl.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                spinner.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                spinner.VerticalContentAlignment = VerticalAlignment.Stretch;
                // Whether spinning is allowed, whether the buttons show and where they sit all
                // follow the owning control's settings.
                spinner.Bind(ButtonSpinner.AllowSpinProperty, new TemplateBinding(NumericUpDown.AllowSpinProperty));
                spinner.Bind(ButtonSpinner.ShowButtonSpinnerProperty, new TemplateBinding(NumericUpDown.ShowButtonSpinnerProperty));
                spinner.Bind(ButtonSpinner.ButtonSpinnerLocationProperty, new TemplateBinding(NumericUpDown.ButtonSpinnerLocationProperty));

                var textBox = new TextBox();
                textBox.BeginInit();
                spinner.Content = textBox;
                textBox.Name = "PART_TextBox";
                nameScope.Register("PART_TextBox", textBox);
                // A zero border on the text box leaves the spinner's border as the only visible
                // outline.
                textBox.BorderThickness = new Thickness(0, 0, 0, 0);
                textBox.Bind(TemplatedControl.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                textBox.Bind(TemplatedControl.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                textBox.Bind(TemplatedControl.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                textBox.Bind(TextBox.WatermarkProperty, new TemplateBinding(NumericUpDown.WatermarkProperty));
                textBox.Bind(DataValidationErrors.ErrorsProperty, new TemplateBinding(DataValidationErrors.ErrorsProperty));
                textBox.Bind(TextBox.IsReadOnlyProperty, new TemplateBinding(NumericUpDown.IsReadOnlyProperty));
                textBox.Bind(TextBox.TextProperty, new TemplateBinding(NumericUpDown.TextProperty));
                // Return is not accepted and text does not wrap, which keeps entry to one line.
                textBox.AcceptsReturn = false;
                textBox.TextWrapping = TextWrapping.NoWrap;
                textBox.EndInit();

                // The spinner is ended only after the text box, so the inner setup finishes before
                // the outer.
                spinner.EndInit();
                return spinner;
            }
        }
    }
}
