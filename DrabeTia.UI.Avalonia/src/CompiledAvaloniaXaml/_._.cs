/*
 * Builds two fresh control trees for the theme: a lone Border for a grid splitter, and a Border
 * wrapping an ItemsPresenter for an items list. Each property is tied to the styled control
 * through a TemplateBinding, so changes on that control keep flowing into the built tree without
 * calling Build again. The items builder also registers its presenter by name so that the owning
 * control can look it up. The two builders share no state, and either can be called any number of
 * times in any order.
 */
#pragma warning disable 169, 219, 414
namespace CompiledAvaloniaXaml
{
	internal partial class NamespaceInfoProviders
	{
		// Template content of Theme/Styles/GridSplitter.xaml
		private class GridSplitterTemplateBuilder
		{
			/// <summary>
			/// The prov argument is never read here, and each call returns a new Border, so every
			/// splitter instance gets its own tree.
			/// </summary>
			static public object Build(System.IServiceProvider prov)
			{
				var target = new Avalonia.Controls.Border();
				{
					// {TemplateBinding BorderBrush}
					Avalonia.Data.IBinding r5;
					// A TemplateBinding reads from the templated parent, the splitter being
					// styled, rather than from the data context.
					r5 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue();
					Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)target, Avalonia.Controls.Border.BorderBrushProperty, r5);
				}
				{
					// {TemplateBinding BorderThickness}
					Avalonia.Data.IBinding r5;
					r5 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue();
					Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)target, Avalonia.Controls.Border.BorderThicknessProperty, r5);
				}
				{
					// {TemplateBinding Background}
					Avalonia.Data.IBinding r5;
					r5 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
					Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)target, Avalonia.Controls.Border.BackgroundProperty, r5);
				}
				return target;
			}
		}

		// Template content of Theme/Styles/ItemsControl.xaml
		private class ItemsControlTemplateBuilder
		{
			static public object Build(System.IServiceProvider prov)
			{
				// The caller's name scope is used when prov supplies one; if prov is null or has
				// none, a new NameScope is created, and a name registered in it is not visible
				// outside this method.
				var nameScope = prov?.GetService(typeof(Avalonia.Controls.INameScope)) as Avalonia.Controls.INameScope ?? new Avalonia.Controls.NameScope();
				var target = new Avalonia.Controls.Border();
				{
					// {TemplateBinding Background}
					Avalonia.Data.IBinding r4;
					r4 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
					Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)target, Avalonia.Controls.Border.BackgroundProperty, r4);
				}
				{
					// {TemplateBinding BorderBrush}
					Avalonia.Data.IBinding r4;
					r4 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue();
					Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)target, Avalonia.Controls.Border.BorderBrushProperty, r4);
				}
				{
					// {TemplateBinding BorderThickness}
					Avalonia.Data.IBinding r4;
					r4 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue();
					Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)target, Avalonia.Controls.Border.BorderThicknessProperty, r4);
				}
				{
					// {TemplateBinding Padding}
					Avalonia.Data.IBinding r4;
					r4 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue();
					// The source is TemplatedControl's Padding and the target is Decorator's
					// Padding, which Border inherits, so the control's padding insets the
					// presenter inside the border.
					Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)target, Avalonia.Controls.Decorator.PaddingProperty, r4);
				}
				{
					// Avalonia.Controls.Presenters.ItemsPresenter
					var presenter = new Avalonia.Controls.Presenters.ItemsPresenter();
					// The presenter is the Border's only child, so all items are laid out inside
					// the border and its padding.
					target.Child = presenter;
					presenter.Name = "PART_ItemsPresenter";
					// The Name and the registered key use the same string, so a lookup by either
					// route finds this presenter.
					nameScope.Register("PART_ItemsPresenter", presenter);
					{
						// {TemplateBinding Items}
						Avalonia.Data.IBinding r9;
						// Items, ItemsPanel and ItemTemplate are all forwarded, so the presenter
						// builds each item from the control's own collection, panel and item
						// template.
						r9 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ItemsControl.ItemsProperty).ProvideValue();
						Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)presenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsProperty, r9);
					}
					{
						// {TemplateBinding ItemsPanel}
						Avalonia.Data.IBinding r9;
						r9 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue();
						Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)presenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsPanelProperty, r9);
					}
					{
						// {TemplateBinding ItemTemplate}
						Avalonia.Data.IBinding r8;
						r8 = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ItemsControl.ItemTemplateProperty).ProvideValue();
						Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)presenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemTemplateProperty, r8);
					}
				}
				return target;
			}
		}
	}
}
