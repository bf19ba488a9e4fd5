/*
 * Fills the given Styles collection with styles for RadioButton, ComboBox, ComboBoxItem, CheckBox,
 * TextBox, ContextMenu, MenuItem and Button, covering their hover, pressed, checked, selected,
 * focus and disabled states. All the local helpers share one XamlIlContext and keep its parent
 * stack balanced: each push is matched by a pop before the helper returns. Most colours are bound
 * as dynamic resources by key, while paddings, alignments and opacities are fixed values. Control
 * templates are passed in as builder delegates, so their content is created only when a template
 * is applied.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
namespace CompiledAvaloniaXaml {
internal partial class bk
{
/// <summary>
/// Adds styles to the collection it is given rather than returning a new one. The service provider
/// is kept in the context and used when resource references are resolved.
/// </summary>
public static void mg(IServiceProvider serviceProvider, Styles styles) {
XamlIlContext.Context<Styles> context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { bt.Singleton }, @"avares://DrabeTia.B2BApp/B2BBase/Theme/Styles/LoginStyles.axaml");
context.RootObject = styles;
context.IntermediateRoot = styles;
// The styles root is the bottom entry of the parent stack and is popped only at the end, so every
// push made in between must be popped before that point.
context.PushParent(styles);

static Selector Of(Type type) => Selectors.OfType(null, type);
static Selector InTemplate(Selector owner, Type partType) => Selectors.OfType(Selectors.Template(owner), partType);
// Builds a selector for a named part inside the owner's template. For example, Part(RadioButton,
// Ellipse, "border") matches the Ellipse named border in a RadioButton's template.
static Selector Part(Selector owner, Type partType, string name) => Selectors.Name(InTemplate(owner, partType), name);

// Leaves the new style on the parent stack so that setters built next resolve their values with
// this style as the enclosing object. Every call must be followed by CloseStyle.
Style OpenStyle(Selector selector)
{
    var opened = new Style();
    context.PushParent(opened);
    opened.Selector = selector;
    return opened;
}

// Pops the style pushed by OpenStyle before adding it, so the stack is back to the styles root
// when the next style is opened.
void CloseStyle(Style closed)
{
    context.PopParent();
    styles.Add(closed);
}

Setter DynamicSetter(AvaloniaProperty property, string resourceKey)
{
    var setter = new Setter();
    context.PushParent(setter);
    setter.Property = property;
    // The target property is set only for the ProvideValue call and then cleared, so a later value
    // provider does not see a stale target.
    context.ProvideTargetProperty = XamlIlHelpers.ls();
    // A dynamic resource keeps the setter tied to the key, so the brush follows the resource if it
    // is replaced at runtime instead of being copied once.
    var value = new DynamicResourceExtension(resourceKey).ProvideValue(context);
    context.ProvideTargetProperty = null;
    setter.Value = value;
    context.PopParent();
    return setter;
}

Setter TransparentBackground()
{
    var setter = new Setter();
    context.PushParent(setter);
    setter.Property = TemplatedControl.BackgroundProperty;
    // Parses the colour name through BrushConverter with the invariant culture, so the result does
    // not depend on the user's locale settings.
    setter.Value = (IBrush)new BrushConverter().ConvertFrom(context, CultureInfo.InvariantCulture, "Transparent");
    context.PopParent();
    return setter;
}

// Skips the context entirely, because constant values need no resource lookup or parent
// information.
static Setter ValueSetter(AvaloniaProperty property, object value) => new Setter { Property = property, Value = value };

Setter TemplateSetter(Func<IServiceProvider, object> build)
{
    var setter = new Setter();
    context.PushParent(setter);
    setter.Property = TemplatedControl.TemplateProperty;
    var template = new ControlTemplate();
    context.PushParent(template);
    // Only a factory wrapping the builder delegate is stored here; the template's controls are
    // produced later from that delegate, each time the template is applied.
    template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(build, context);
    context.PopParent();
    setter.Value = template;
    context.PopParent();
    return setter;
}

// Does the same as TemplateSetter but pushes neither the setter nor the template onto the parent
// stack while the factory is created.
Setter DetachedTemplateSetter(Func<IServiceProvider, object> build)
{
    var setter = new Setter();
    setter.Property = TemplatedControl.TemplateProperty;
    setter.Value = new ControlTemplate { Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(build, context) };
    return setter;
}

// One variable is reused for every block; each block assigns a new Style before adding setters, so
// no setters leak from one block into the next.
Style style;

// RadioButton
style = OpenStyle(Of(typeof(RadioButton)));
style.Setters.Add(TransparentBackground());
style.Setters.Add(DynamicSetter(TemplatedControl.BorderThicknessProperty, "ThemeBorderThickness"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Foreground1"));
style.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "Brush.Foreground1"));
style.Setters.Add(TemplateSetter(XamlClosure_1.Build));
CloseStyle(style);

// Matches RadioButton:pointerover /template/ Ellipse#border; the pseudo-class is passed with its
// leading colon.
style = OpenStyle(Part(Selectors.Class(Of(typeof(RadioButton)), ":pointerover"), typeof(Ellipse), "border"));
style.Setters.Add(DynamicSetter(Shape.StrokeProperty, "Brush.Foreground1"));
CloseStyle(style);

style = OpenStyle(Part(Selectors.Class(Of(typeof(RadioButton)), ":pointerover"), typeof(ContentPresenter), "PART_ContentPresenter"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground1"));
CloseStyle(style);

style = OpenStyle(Part(Of(typeof(RadioButton)), typeof(Ellipse), "checkMark"));
style.Setters.Add(DynamicSetter(Shape.FillProperty, "Brush.Foreground1"));
// The check mark is hidden by default. The :checked style that shows it is added later, so when
// both match a checked button the later style takes effect.
style.Setters.Add(ValueSetter(Visual.IsVisibleProperty, false));
CloseStyle(style);

// Built without OpenStyle, so it is never pushed onto the parent stack; it holds only plain value
// setters, which need no context.
style = new Style { Selector = Part(Selectors.Class(Of(typeof(RadioButton)), ":checked"), typeof(Ellipse), "checkMark") };
style.Setters.Add(ValueSetter(Visual.IsVisibleProperty, true));
styles.Add(style);

style = new Style { Selector = Part(Selectors.Class(Of(typeof(RadioButton)), ":disabled"), typeof(Ellipse), "border") };
style.Setters.Add(ValueSetter(Visual.OpacityProperty, 0.5));
styles.Add(style);

// ComboBox
style = OpenStyle(Of(typeof(ComboBox)));
style.Setters.Add(TransparentBackground());
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Foreground3"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderThicknessProperty, "ThemeBorderThickness"));
style.Setters.Add(ValueSetter(ComboBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
style.Setters.Add(ValueSetter(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center));
// Thickness arguments run left, top, right, bottom, giving 4 on every side here.
style.Setters.Add(ValueSetter(TemplatedControl.PaddingProperty, new Thickness(4, 4, 4, 4)));
style.Setters.Add(ValueSetter(Layoutable.MinHeightProperty, 20.0));
style.Setters.Add(DynamicSetter(ComboBox.PlaceholderForegroundProperty, "ThemeForegroundBrush"));
style.Setters.Add(TemplateSetter(XamlClosure_2.Build));
CloseStyle(style);

style = OpenStyle(Part(Of(typeof(ComboBox)), typeof(TextBlock), "PlaceholderTextBlock"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground4"));
CloseStyle(style);

style = OpenStyle(Part(Of(typeof(ComboBox)), typeof(Path), "togglePath"));
style.Setters.Add(DynamicSetter(Shape.FillProperty, "Brush.Foreground3"));
CloseStyle(style);

// Has no name part, so it targets every ContentControl in the ComboBox template.
style = OpenStyle(InTemplate(Of(typeof(ComboBox)), typeof(ContentControl)));
style.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "Brush.Foreground4"));
CloseStyle(style);

style = OpenStyle(Part(Selectors.Class(Of(typeof(ComboBox)), ":pointerover"), typeof(Border), "border"));
style.Setters.Add(DynamicSetter(Border.BorderBrushProperty, "Brush.Foreground1"));
CloseStyle(style);

style = OpenStyle(Part(Selectors.Class(Of(typeof(ComboBox)), ":pointerover"), typeof(Path), "togglePath"));
style.Setters.Add(DynamicSetter(Shape.FillProperty, "Brush.Foreground1"));
CloseStyle(style);

style = new Style { Selector = Part(Selectors.Class(Of(typeof(ComboBox)), ":disabled"), typeof(Border), "border") };
style.Setters.Add(ValueSetter(Visual.OpacityProperty, 0.5));
styles.Add(style);

// ComboBoxItem
style = OpenStyle(Of(typeof(ComboBoxItem)));
style.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "Brush.Background3"));
style.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "Brush.Foreground4"));
style.Setters.Add(ValueSetter(TemplatedControl.PaddingProperty, new Thickness(2, 2, 2, 2)));
style.Setters.Add(ValueSetter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
style.Setters.Add(ValueSetter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
style.Setters.Add(DetachedTemplateSetter(XamlClosure_3.Build));
CloseStyle(style);

style = OpenStyle(InTemplate(Selectors.Class(Of(typeof(ComboBoxItem)), ":pointerover"), typeof(ContentPresenter)));
style.Setters.Add(DynamicSetter(ContentPresenter.BackgroundProperty, "Brush.Background1"));
CloseStyle(style);

style = OpenStyle(InTemplate(Selectors.Class(Of(typeof(ComboBoxItem)), ":selected"), typeof(ContentPresenter)));
style.Setters.Add(DynamicSetter(ContentPresenter.BackgroundProperty, "Brush.Background1"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground4"));
CloseStyle(style);

// Chaining two Class calls requires both pseudo-classes at once. This style comes after the single
// :selected style, so a selected item under the pointer gets Foreground2 instead of Foreground4.
style = OpenStyle(InTemplate(Selectors.Class(Selectors.Class(Of(typeof(ComboBoxItem)), ":selected"), ":pointerover"), typeof(ContentPresenter)));
style.Setters.Add(DynamicSetter(ContentPresenter.BackgroundProperty, "Brush.Background1"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground2"));
CloseStyle(style);

// CheckBox
style = OpenStyle(Of(typeof(CheckBox)));
style.Setters.Add(TransparentBackground());
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Foreground3"));
style.Setters.Add(ValueSetter(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));
style.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "Brush.Foreground4"));
// Only the left side is padded, which puts 4 units between the box and its content.
style.Setters.Add(ValueSetter(TemplatedControl.PaddingProperty, new Thickness(4, 0, 0, 0)));
style.Setters.Add(ValueSetter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
style.Setters.Add(ValueSetter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
style.Setters.Add(TemplateSetter(XamlClosure_4.Build));
CloseStyle(style);

style = new Style { Selector = Part(Of(typeof(CheckBox)), typeof(Path), "checkMark") };
style.Setters.Add(ValueSetter(Visual.IsVisibleProperty, false));
styles.Add(style);

style = OpenStyle(Part(Selectors.Class(Of(typeof(CheckBox)), ":pointerover"), typeof(Border), "border"));
style.Setters.Add(DynamicSetter(Border.BorderBrushProperty, "Brush.Foreground1"));
CloseStyle(style);

style = new Style { Selector = Part(Selectors.Class(Of(typeof(CheckBox)), ":checked"), typeof(Path), "checkMark") };
style.Setters.Add(ValueSetter(Visual.IsVisibleProperty, true));
styles.Add(style);

style = OpenStyle(Part(Selectors.Class(Of(typeof(CheckBox)), ":checked"), typeof(Border), "border"));
style.Setters.Add(DynamicSetter(Border.BorderBrushProperty, "Brush.Foreground1"));
CloseStyle(style);

style = OpenStyle(Part(Selectors.Class(Of(typeof(CheckBox)), ":checked"), typeof(ContentPresenter), "PART_ContentPresenter"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground4"));
CloseStyle(style);

style = new Style { Selector = Part(Selectors.Class(Of(typeof(CheckBox)), ":disabled"), typeof(Border), "border") };
style.Setters.Add(ValueSetter(Visual.OpacityProperty, 0.5));
styles.Add(style);

// TextBox
style = OpenStyle(Of(typeof(TextBox)));
style.Setters.Add(DynamicSetter(TextBox.CaretBrushProperty, "Brush.Foreground3"));
style.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "Brush.Foreground4"));
style.Setters.Add(TransparentBackground());
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Foreground3"));
style.Setters.Add(ValueSetter(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));
style.Setters.Add(DynamicSetter(TextBox.SelectionBrushProperty, "Brush.Background1"));
style.Setters.Add(ValueSetter(TemplatedControl.PaddingProperty, new Thickness(4, 0, 4, 0)));
var contextMenuSetter = new Setter();
context.PushParent(contextMenuSetter);
contextMenuSetter.Property = Control.ContextMenuProperty;
context.ProvideTargetProperty = XamlIlHelpers.ls();
// A static resource is looked up once, during this call, so the context menu is not swapped if the
// resource changes later.
var contextMenu = new StaticResourceExtension("DefaultTextBoxContextMenu").ProvideValue(context);
context.ProvideTargetProperty = null;
contextMenuSetter.Value = contextMenu;
context.PopParent();
style.Setters.Add(contextMenuSetter);
style.Setters.Add(TemplateSetter(XamlClosure_5.Build));
CloseStyle(style);

style = OpenStyle(Part(Selectors.Class(Of(typeof(TextBox)), ":pointerover"), typeof(Border), "border"));
style.Setters.Add(DynamicSetter(Border.BorderBrushProperty, "Brush.Foreground1"));
CloseStyle(style);

// Focus uses the same border brush as hover, so the highlight stays while the user is typing.
style = OpenStyle(Part(Selectors.Class(Of(typeof(TextBox)), ":focus"), typeof(Border), "border"));
style.Setters.Add(DynamicSetter(Border.BorderBrushProperty, "Brush.Foreground1"));
CloseStyle(style);

// ContextMenu
style = OpenStyle(Of(typeof(ContextMenu)));
style.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "Brush.Background3"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Foreground1"));
CloseStyle(style);

// MenuItem
style = OpenStyle(Of(typeof(MenuItem)));
style.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "Brush.Background3"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Foreground2"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground1"));
CloseStyle(style);

style = OpenStyle(Selectors.Class(Of(typeof(MenuItem)), ":pointerover"));
style.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "Brush.Background1"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Foreground2"));
style.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "Brush.Foreground2"));
CloseStyle(style);

// Button
style = OpenStyle(Of(typeof(Button)));
style.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "Brush.Background3"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Line1"));
style.Setters.Add(ValueSetter(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));
style.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "Brush.Foreground4"));
style.Setters.Add(ValueSetter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
style.Setters.Add(ValueSetter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
style.Setters.Add(ValueSetter(TemplatedControl.FontSizeProperty, 12.0));
// The Button template factory is created without the setter or template on the parent stack, just
// as for ComboBoxItem.
style.Setters.Add(DetachedTemplateSetter(XamlClosure_6.Build));
CloseStyle(style);

// Hover is handled in two places: the background and text colour go on the template's
// ContentPresenter here, and the border brush goes on the Button itself in a later style.
style = OpenStyle(InTemplate(Selectors.Class(Of(typeof(Button)), ":pointerover"), typeof(ContentPresenter)));
style.Setters.Add(DynamicSetter(ContentPresenter.BackgroundProperty, "Brush.Background2"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground2"));
CloseStyle(style);

style = OpenStyle(InTemplate(Selectors.Class(Of(typeof(Button)), ":pressed"), typeof(ContentPresenter)));
style.Setters.Add(DynamicSetter(ContentPresenter.BackgroundProperty, "Brush.Background2"));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground2"));
CloseStyle(style);

style = OpenStyle(Selectors.Class(Of(typeof(Button)), ":pointerover"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Background2"));
CloseStyle(style);

style = OpenStyle(Selectors.Class(Of(typeof(Button)), ":pressed"));
style.Setters.Add(DynamicSetter(TemplatedControl.BorderBrushProperty, "Brush.Background2"));
CloseStyle(style);

// Disabled buttons are drawn at half opacity, and their text keeps the normal foreground key.
style = OpenStyle(Selectors.Class(Of(typeof(Button)), ":disabled"));
style.Setters.Add(ValueSetter(Visual.OpacityProperty, 0.5));
style.Setters.Add(DynamicSetter(TextBlock.ForegroundProperty, "Brush.Foreground4"));
CloseStyle(style);

// Pops the styles root pushed at the start, which leaves the parent stack empty.
context.PopParent();
// The name scope is attached only when the root object is a StyledElement.
if ((object)styles is StyledElement element) {
NameScope.SetNameScope(element, context.AvaloniaNameScope);
}
// Marks the name scope as complete, so no further names can be registered in it.
context.AvaloniaNameScope.Complete();
}
}
}
