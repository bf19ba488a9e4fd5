using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml {

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class u {

        public static void np(IServiceProvider e, Style p) {
            var context = new XamlIlContext.Context<Style>(e, new object[] { bi.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/DataValidationErrors.xaml");
            context.RootObject = p;
            context.IntermediateRoot = p;
            context.PushParent(p);
            p.Selector = Selectors.OfType(null, typeof(DataValidationErrors));

            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var controlTemplate = new ControlTemplate();
            context.PushParent(controlTemplate);
            controlTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_1_dup17.Build, context);
            context.PopParent();
            templateSetter.Value = controlTemplate;
            context.PopParent();
            p.Setters.Add(templateSetter);

            var errorTemplateSetter = new Setter();
            context.PushParent(errorTemplateSetter);
            errorTemplateSetter.Property = DataValidationErrors.ErrorTemplateProperty;
            var errorTemplate = new DataTemplate();
            context.PushParent(errorTemplate);
            errorTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_2_dup59.Build, context);
            context.PopParent();
            errorTemplateSetter.Value = errorTemplate;
            context.PopParent();
            p.Setters.Add(errorTemplateSetter);

            context.PopParent();
            if ((object)p is StyledElement element) NameScope.SetNameScope(element, context.AvaloniaNameScope);
            context.AvaloniaNameScope.Complete();
        }

        public static Style nq(IServiceProvider e) {
            Style p = new Style();
            np(e, p);
            return p;
        }
    }
}
