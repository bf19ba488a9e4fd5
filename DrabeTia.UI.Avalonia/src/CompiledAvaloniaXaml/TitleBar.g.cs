namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        private class TitleBarTemplateBuilder
        {
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                global::Avalonia.Controls.INameScope nameScope = (global::Avalonia.Controls.INameScope)serviceProvider?.GetService(typeof(global::Avalonia.Controls.INameScope));

                global::Avalonia.Controls.Panel root = new global::Avalonia.Controls.Panel();
                ((global::System.ComponentModel.ISupportInitialize)root).BeginInit();
                global::Avalonia.AvaloniaObjectExtensions.Bind(root, global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty));
                root.VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Stretch;

                global::Avalonia.Controls.Panel mouseTracker = new global::Avalonia.Controls.Panel();
                ((global::System.ComponentModel.ISupportInitialize)mouseTracker).BeginInit();
                root.Children.Add(mouseTracker);
                mouseTracker.Name = "PART_MouseTracker";
                nameScope?.Register("PART_MouseTracker", mouseTracker);
                mouseTracker.Height = 1d;
                mouseTracker.VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Top;
                ((global::System.ComponentModel.ISupportInitialize)mouseTracker).EndInit();

                global::Avalonia.Controls.Panel container = new global::Avalonia.Controls.Panel();
                ((global::System.ComponentModel.ISupportInitialize)container).BeginInit();
                root.Children.Add(container);
                container.Name = "PART_Container";
                nameScope?.Register("PART_Container", container);

                global::Avalonia.Controls.Border background = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)background).BeginInit();
                container.Children.Add(background);
                background.Name = "PART_Background";
                nameScope?.Register("PART_Background", background);
                global::Avalonia.AvaloniaObjectExtensions.Bind(background, global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty));
                ((global::System.ComponentModel.ISupportInitialize)background).EndInit();

                global::Avalonia.Controls.Chrome.CaptionButtons captionButtons = new global::Avalonia.Controls.Chrome.CaptionButtons();
                ((global::System.ComponentModel.ISupportInitialize)captionButtons).BeginInit();
                container.Children.Add(captionButtons);
                captionButtons.Name = "PART_CaptionButtons";
                nameScope?.Register("PART_CaptionButtons", captionButtons);
                captionButtons.VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Top;
                captionButtons.HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Right;
                global::Avalonia.AvaloniaObjectExtensions.Bind(captionButtons, global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty));
                ((global::System.ComponentModel.ISupportInitialize)captionButtons).EndInit();

                ((global::System.ComponentModel.ISupportInitialize)container).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)root).EndInit();
                return root;
            }
        }

        private class ToggleButtonTemplateBuilder
        {
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                global::Avalonia.Controls.INameScope nameScope = (global::Avalonia.Controls.INameScope)serviceProvider?.GetService(typeof(global::Avalonia.Controls.INameScope));

                global::Avalonia.Controls.Presenters.ContentPresenter presenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
                ((global::System.ComponentModel.ISupportInitialize)presenter).BeginInit();
                presenter.Name = "PART_ContentPresenter";
                nameScope?.Register("PART_ContentPresenter", presenter);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.TextBlock.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty));
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty));
                ((global::System.ComponentModel.ISupportInitialize)presenter).EndInit();
                return presenter;
            }
        }
    }
}
