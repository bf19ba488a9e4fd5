/*
 * Builds the visual tree for an expander in three layouts, each from a static Build method that
 * returns a new Border on every call. Inside the Border, a two-cell Grid holds a ToggleButton
 * named PART_toggle and a ContentPresenter named PART_ContentPresenter. The toggle shows the
 * expander's Header and is bound two-way to IsExpanded, so clicking it opens or closes the
 * section. The presenter's visibility follows IsExpanded, and its content, template, alignment and
 * padding follow the expander. The three layouts use the same parts and bindings: they differ only
 * in how the Grid splits its space and which cell each part goes into.
 */
using System;
using CompiledAvaloniaXaml;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Controls.Primitives;
namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        /// <summary>
        /// Layout that opens downward: the header row sits on top and the content row fills the
        /// space below it.
        /// </summary>
        private class ExpanderDownTemplateBuilder
        {
            /// <summary>
            /// Takes the service provider handed over when the template is applied and returns the
            /// finished Border as an object. A null provider does not stop the build; it only
            /// leaves the context without a root object.
            /// </summary>
            public static object Build(IServiceProvider _)
            {
                // The context carries the provider, the namespace info used to resolve types and a
                // base resource location. It also owns the name scope that both PART_ names are
                // registered into further down, so a fresh context per call gives each built tree
                // its own scope.
                var __avaloniaXamlIlContext = new XamlIlContext.Context<Avalonia.Styling.Styles>(_, new object[] { NamespaceInfoProviders.NamespaceInfoProvider2.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Expander.xaml");
                // The root object is optional. When the provider is null, or offers no root object
                // provider, RootObject stays unset and the rest of the tree is still built the
                // same way.
                if (_ != null)
                {
                    var service = _.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (service != null)
                        __avaloniaXamlIlContext.RootObject = (global::Avalonia.Styling.Styles)((global::Avalonia.Markup.Xaml.IRootObjectProvider)service).RootObject;
                }
                // The Border is the outermost element and the value finally returned. It is
                // created and stored on the context before any child exists, so every later step
                // attaches to it.
                __avaloniaXamlIlContext.IntermediateRoot = new global::Avalonia.Controls.Border();
                var __xamlIlParent1 = (global::Avalonia.Controls.Border)__avaloniaXamlIlContext.IntermediateRoot;
                // BeginInit here is paired with the EndInit just before the return. Each nested
                // control gets its own Begin/End pair, and the pairs close inner-first, so no
                // control finishes initializing before its children and bindings are in place.
                __xamlIlParent1.BeginInit();

                {
                    var __xamlIlParent2 = __xamlIlParent1;
                    {
                        var __xamlIlParent3 = __xamlIlParent2;
                        {
                            // Ties the Border's Background to the expander's Background. A
                            // background set on the expander therefore paints behind both the
                            // header and the content area, not only one of them.
                            var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                            __xamlIlParent3.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BackgroundProperty, __value);
                        }
                        {
                            var __xamlIlParent4 = __xamlIlParent2;
                            // A Border holds a single Child, so the toggle and the presenter go
                            // into this Grid, which then becomes that one child.
                            global::Avalonia.Controls.Grid __item = new global::Avalonia.Controls.Grid();
                            var __xamlIlParent5 = __item;
                            __xamlIlParent5.BeginInit();
                            __xamlIlParent4.Child = __item;
                            {
                                var __xamlIlParent7 = __xamlIlParent5;
                                // Two rows. The Auto row is sized to the header toggle and the
                                // Star row gets all remaining height for the content. Example: a
                                // 300-unit-tall expander with a 30-unit header gives row 0 30
                                // units and row 1 270 units.
                                var __rowDefinitions = new global::Avalonia.Controls.RowDefinitions();
                                __rowDefinitions.Capacity = 2;
                                __rowDefinitions.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0D, global::Avalonia.Controls.GridUnitType.Auto)));
                                __rowDefinitions.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1D, global::Avalonia.Controls.GridUnitType.Star)));
                                __xamlIlParent7.RowDefinitions = __rowDefinitions;
                            }

                            {
                                var __xamlIlParent8 = __xamlIlParent5;
                                // The header toggle, whose checked state drives opening and
                                // closing.
                                global::Avalonia.Controls.Primitives.ToggleButton __item2 = new global::Avalonia.Controls.Primitives.ToggleButton();
                                var __xamlIlParent9 = __item2;
                                __xamlIlParent9.BeginInit();
                                // Grid.Children holds IControl items, so the toggle is added
                                // through that interface.
                                global::Avalonia.Controls.IControl __item3 = __item2;
                                __xamlIlParent8.Children.Add(__item3);
                                // The name is set on the control and registered in the context's
                                // name scope under the same string. A lookup of PART_toggle in
                                // this tree finds the button only through that registration, so
                                // both strings must match.
                                __xamlIlParent9.Name = "PART_toggle";
                                {
                                    var __xamlIlId0 = __item2;
                                    __avaloniaXamlIlContext.AvaloniaNameScope.Register("PART_toggle", __xamlIlId0);
                                }

                                // Row 0 is the Auto row, which places the header above the
                                // content.
                                global::Avalonia.Controls.Grid.SetRow(__item2, 0);
                                {
                                    var __xamlIlParent12 = __xamlIlParent9;
                                    {
                                        // The toggle's Content comes from the expander's Header,
                                        // so whatever is set as Header is what the user sees and
                                        // clicks.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.HeaderedContentControl.HeaderProperty).ProvideValue();
                                        __xamlIlParent12.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.ContentControl.ContentProperty, __value);
                                    }

                                    {
                                        // TwoWay is what makes a click open or close the section:
                                        // checking the toggle writes true to IsExpanded, and
                                        // setting IsExpanded elsewhere moves the toggle along with
                                        // it. A one-way binding would only mirror IsExpanded, and
                                        // clicks would no longer reach it.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty) {
                                        Mode = global::Avalonia.Data.BindingMode.TwoWay
                                        }.ProvideValue();
                                        __xamlIlParent12.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, __value);
                                    }

                                    // Initialization of the toggle ends only after its name, row
                                    // and both bindings are set, so it finishes with its full
                                    // setup.
                                    __xamlIlParent9.EndInit();
                                }
                            }

                            {
                                var __xamlIlParent13 = __xamlIlParent5;
                                // The presenter that shows the expander's Content in the second
                                // cell.
                                global::Avalonia.Controls.Presenters.ContentPresenter __item4 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                                var __xamlIlParent14 = __item4;
                                __xamlIlParent14.BeginInit();
                                global::Avalonia.Controls.IControl __item5 = __item4;
                                __xamlIlParent13.Children.Add(__item5);
                                // Registered in the name scope the same way as the toggle, so a
                                // lookup of PART_ContentPresenter resolves to this presenter.
                                __xamlIlParent14.Name = "PART_ContentPresenter";
                                {
                                    var __xamlIlId1 = __item4;
                                    __avaloniaXamlIlContext.AvaloniaNameScope.Register("PART_ContentPresenter", __xamlIlId1);
                                }

                                // Row 1 is the Star row under the header.
                                global::Avalonia.Controls.Grid.SetRow(__item4, 1);
                                {
                                    var __xamlIlParent17 = __xamlIlParent14;
                                    {
                                        // A one-way binding from IsExpanded to IsVisible, so the
                                        // content shows only while the section is open. When
                                        // IsExpanded is false, the presenter is hidden and only
                                        // the header toggle remains visible.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Visual.IsVisibleProperty, __value);
                                    }

                                    {
                                        // Passes the expander's ContentTemplate through, so the
                                        // content is rendered with whatever template the expander
                                        // was given.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, __value);
                                    }

                                    {
                                        // Passes the expander's Content through, so the same
                                        // object set on the expander is what this presenter shows.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, __value);
                                    }

                                    {
                                        // The content alignments and Padding set on the expander
                                        // are forwarded to the presenter. They therefore affect
                                        // only the content area and never the header toggle.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, __value);
                                    }

                                    __xamlIlParent14.EndInit();
                                }
                            }

                            // The Grid finishes after both children have been added and have
                            // finished themselves, and before the enclosing Border finishes.
                            __xamlIlParent5.EndInit();
                        }
                    }
                }

                // The Border closes last, after the whole tree inside it is complete, and is
                // returned as the root of the template.
                __xamlIlParent1.EndInit();
                return __xamlIlParent1;
            }
        }

        /// <summary>
        /// Layout that opens upward: the content row sits on top and the header row stays at the
        /// bottom.
        /// </summary>
        private class ExpanderUpTemplateBuilder
        {
            /// <summary>
            /// Builds the same parts with the same bindings as the downward layout. Only the order
            /// of the row sizes and the row given to each part are swapped.
            /// </summary>
            public static object Build(IServiceProvider _)
            {
                // Same context setup as the downward layout, with a fresh name scope for this
                // tree.
                var __avaloniaXamlIlContext = new XamlIlContext.Context<Avalonia.Styling.Styles>(_, new object[] { NamespaceInfoProviders.NamespaceInfoProvider2.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Expander.xaml");
                // As before, a missing provider or root object provider only leaves RootObject
                // unset.
                if (_ != null)
                {
                    var service = _.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (service != null)
                        __avaloniaXamlIlContext.RootObject = (global::Avalonia.Styling.Styles)((global::Avalonia.Markup.Xaml.IRootObjectProvider)service).RootObject;
                }
                __avaloniaXamlIlContext.IntermediateRoot = new global::Avalonia.Controls.Border();
                var __xamlIlParent1 = (global::Avalonia.Controls.Border)__avaloniaXamlIlContext.IntermediateRoot;
                // Paired with the final EndInit; the nested Begin/End pairs below close
                // inner-first in the same way.
                __xamlIlParent1.BeginInit();

                {
                    var __xamlIlParent2 = __xamlIlParent1;
                    {
                        var __xamlIlParent3 = __xamlIlParent2;
                        {
                            // Background again covers both cells, because it is set on the Border
                            // that holds the whole Grid.
                            var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                            __xamlIlParent3.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BackgroundProperty, __value);
                        }
                        {
                            var __xamlIlParent4 = __xamlIlParent2;
                            global::Avalonia.Controls.Grid __item = new global::Avalonia.Controls.Grid();
                            var __xamlIlParent5 = __item;
                            __xamlIlParent5.BeginInit();
                            __xamlIlParent4.Child = __item;
                            {
                                var __xamlIlParent7 = __xamlIlParent5;
                                // The rows are reversed: Star first and Auto second, so the
                                // content fills the space above and the header keeps its own
                                // height at the bottom. Example: a 300-unit-tall expander with a
                                // 30-unit header gives row 0 270 units and row 1 30 units.
                                var __rowDefinitions = new global::Avalonia.Controls.RowDefinitions();
                                __rowDefinitions.Capacity = 2;
                                __rowDefinitions.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1D, global::Avalonia.Controls.GridUnitType.Star)));
                                __rowDefinitions.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0D, global::Avalonia.Controls.GridUnitType.Auto)));
                                __xamlIlParent7.RowDefinitions = __rowDefinitions;
                            }

                            {
                                var __xamlIlParent8 = __xamlIlParent5;
                                global::Avalonia.Controls.Primitives.ToggleButton __item2 = new global::Avalonia.Controls.Primitives.ToggleButton();
                                var __xamlIlParent9 = __item2;
                                __xamlIlParent9.BeginInit();
                                global::Avalonia.Controls.IControl __item3 = __item2;
                                __xamlIlParent8.Children.Add(__item3);
                                // Same part name as in the other layouts, so a lookup by
                                // PART_toggle works whichever layout is used.
                                __xamlIlParent9.Name = "PART_toggle";
                                {
                                    var __xamlIlId1 = __item2;
                                    __avaloniaXamlIlContext.AvaloniaNameScope.Register("PART_toggle", __xamlIlId1);
                                }

                                // Row 1 is the Auto row here, so the header sits at the bottom.
                                // Putting it in row 0 would place it in the Star row and stretch
                                // the header into the content's space.
                                global::Avalonia.Controls.Grid.SetRow(__item2, 1);
                                {
                                    var __xamlIlParent12 = __xamlIlParent9;
                                    {
                                        // Header becomes the toggle's visible content, as in the
                                        // other layouts.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.HeaderedContentControl.HeaderProperty).ProvideValue();
                                        __xamlIlParent12.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.ContentControl.ContentProperty, __value);
                                    }

                                    {
                                        // Two-way for the same reason as in the downward layout:
                                        // clicks must write back to IsExpanded.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty) {
                                        Mode = global::Avalonia.Data.BindingMode.TwoWay
                                        }.ProvideValue();
                                        __xamlIlParent12.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, __value);
                                    }

                                    __xamlIlParent9.EndInit();
                                }
                            }

                            {
                                var __xamlIlParent13 = __xamlIlParent5;
                                global::Avalonia.Controls.Presenters.ContentPresenter __item4 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                                var __xamlIlParent14 = __item4;
                                __xamlIlParent14.BeginInit();
                                global::Avalonia.Controls.IControl __item5 = __item4;
                                __xamlIlParent13.Children.Add(__item5);
                                // Same presenter part name as in the other layouts.
                                __xamlIlParent14.Name = "PART_ContentPresenter";
                                {
                                    var __xamlIlId2 = __item4;
                                    __avaloniaXamlIlContext.AvaloniaNameScope.Register("PART_ContentPresenter", __xamlIlId2);
                                }

                                // Row 0 is the Star row above the header, so the opened content
                                // appears above it.
                                global::Avalonia.Controls.Grid.SetRow(__item4, 0);
                                {
                                    var __xamlIlParent17 = __xamlIlParent14;
                                    {
                                        // Content is visible only while IsExpanded is true. When
                                        // it is false, only the bottom header row shows.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Visual.IsVisibleProperty, __value);
                                    }

                                    {
                                        // Template and Content are passed through unchanged, as in
                                        // the downward layout.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, __value);
                                    }

                                    {
                                        // Alignment and Padding again apply only to the content
                                        // cell.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, __value);
                                    }

                                    __xamlIlParent14.EndInit();
                                }
                            }

                            // The Grid finishes after both of its children and before the Border.
                            __xamlIlParent5.EndInit();
                        }
                    }
                }

                __xamlIlParent1.EndInit();
                // The returned Border becomes the template's root.
                return __xamlIlParent1;
            }
        }

        /// <summary>
        /// Layout that opens to the right: the header is a column on the left and the content takes
        /// the column beside it.
        /// </summary>
        private class ExpanderRightTemplateBuilder
        {
            /// <summary>
            /// Same parts and bindings as the other layouts, but the Grid splits its space by
            /// columns instead of rows.
            /// </summary>
            public static object Build(IServiceProvider _)
            {
                // Fresh context and name scope for this tree, as in the other layouts.
                var __avaloniaXamlIlContext = new XamlIlContext.Context<Avalonia.Styling.Styles>(_, new object[] { NamespaceInfoProviders.NamespaceInfoProvider2.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Expander.xaml");
                // A null provider or a missing root object provider still builds the full tree.
                if (_ != null)
                {
                    var service = _.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (service != null)
                        __avaloniaXamlIlContext.RootObject = (global::Avalonia.Styling.Styles)((global::Avalonia.Markup.Xaml.IRootObjectProvider)service).RootObject;
                }
                __avaloniaXamlIlContext.IntermediateRoot = new global::Avalonia.Controls.Border();
                var __xamlIlParent1 = (global::Avalonia.Controls.Border)__avaloniaXamlIlContext.IntermediateRoot;
                __xamlIlParent1.BeginInit();

                {
                    var __xamlIlParent2 = __xamlIlParent1;
                    {
                        var __xamlIlParent3 = __xamlIlParent2;
                        {
                            // Background spans both columns because it is set on the outer Border.
                            var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                            __xamlIlParent3.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BackgroundProperty, __value);
                        }
                        {
                            var __xamlIlParent4 = __xamlIlParent2;
                            global::Avalonia.Controls.Grid __item = new global::Avalonia.Controls.Grid();
                            var __xamlIlParent5 = __item;
                            __xamlIlParent5.BeginInit();
                            __xamlIlParent4.Child = __item;
                            {
                                var __xamlIlParent7 = __xamlIlParent5;
                                // Columns replace rows here. The Auto column keeps the header only
                                // as wide as it needs and the Star column gives the content the
                                // rest of the width. Example: a 400-unit-wide expander with an
                                // 80-unit header gives 80 and 320. No rows are defined, so both
                                // parts share the Grid's single implicit row.
                                var __columnDefinitions = new global::Avalonia.Controls.ColumnDefinitions();
                                __columnDefinitions.Capacity = 2;
                                __columnDefinitions.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0D, global::Avalonia.Controls.GridUnitType.Auto)));
                                __columnDefinitions.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1D, global::Avalonia.Controls.GridUnitType.Star)));
                                __xamlIlParent7.ColumnDefinitions = __columnDefinitions;
                            }

                            {
                                var __xamlIlParent8 = __xamlIlParent5;
                                global::Avalonia.Controls.Primitives.ToggleButton __item2 = new global::Avalonia.Controls.Primitives.ToggleButton();
                                var __xamlIlParent9 = __item2;
                                __xamlIlParent9.BeginInit();
                                global::Avalonia.Controls.IControl __item3 = __item2;
                                __xamlIlParent8.Children.Add(__item3);
                                // Same part name as in the other layouts.
                                __xamlIlParent9.Name = "PART_toggle";
                                {
                                    var __xamlIlId2 = __item2;
                                    __avaloniaXamlIlContext.AvaloniaNameScope.Register("PART_toggle", __xamlIlId2);
                                }

                                // Column 0 is the Auto column, which places the header on the
                                // left.
                                global::Avalonia.Controls.Grid.SetColumn(__item2, 0);
                                {
                                    var __xamlIlParent12 = __xamlIlParent9;
                                    {
                                        // The header text or content again comes from the
                                        // expander's Header.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.HeaderedContentControl.HeaderProperty).ProvideValue();
                                        __xamlIlParent12.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.ContentControl.ContentProperty, __value);
                                    }

                                    {
                                        // Two-way, so a click on the left-hand header opens or
                                        // closes the right-hand content.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty) {
                                        Mode = global::Avalonia.Data.BindingMode.TwoWay
                                        }.ProvideValue();
                                        __xamlIlParent12.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, __value);
                                    }

                                    __xamlIlParent9.EndInit();
                                }
                            }

                            {
                                var __xamlIlParent13 = __xamlIlParent5;
                                global::Avalonia.Controls.Presenters.ContentPresenter __item4 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                                var __xamlIlParent14 = __item4;
                                __xamlIlParent14.BeginInit();
                                global::Avalonia.Controls.IControl __item5 = __item4;
                                __xamlIlParent13.Children.Add(__item5);
                                // Same presenter part name as in the other layouts.
                                __xamlIlParent14.Name = "PART_ContentPresenter";
                                {
                                    var __xamlIlId3 = __item4;
                                    __avaloniaXamlIlContext.AvaloniaNameScope.Register("PART_ContentPresenter", __xamlIlId3);
                                }

                                // Column 1 is the Star column, so the opened content extends to
                                // the right of the header.
                                global::Avalonia.Controls.Grid.SetColumn(__item4, 1);
                                {
                                    var __xamlIlParent17 = __xamlIlParent14;
                                    {
                                        // While IsExpanded is false, the presenter is hidden and
                                        // only the header column shows.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Visual.IsVisibleProperty, __value);
                                    }

                                    {
                                        // Template and Content are passed through unchanged.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, __value);
                                    }

                                    {
                                        // Content alignment and Padding apply inside the
                                        // right-hand column only.
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, __value);
                                    }

                                    {
                                        var __value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue();
                                        __xamlIlParent17.Bind((Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, __value);
                                    }

                                    __xamlIlParent14.EndInit();
                                }
                            }

                            // The Grid finishes after both children and before the Border.
                            __xamlIlParent5.EndInit();
                        }
                    }
                }

                __xamlIlParent1.EndInit();
                // The completed Border is returned as the template's root.
                return __xamlIlParent1;
            }
        }
    }
}
