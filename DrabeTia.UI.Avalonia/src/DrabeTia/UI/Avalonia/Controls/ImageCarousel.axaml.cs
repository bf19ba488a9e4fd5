/*
 * Shows the pages of the Pages list one at a time, with arrow buttons that wrap around and a row
 * of index bars that is rebuilt whenever Pages is set. Every selection goes through
 * SetSelectImage: the arrows, the bars and the initial load of page 0. That method updates the
 * picture, the checked bar and the hint strip, then raises ImageChanged. The arrow handlers need
 * at least one page.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Privotec.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class ImageCarousel : UserControl
    {
        /// <summary>
        /// Setting this property triggers the subscription in SubscribePropertiesChange, which
        /// rebuilds the index bars and shows page 0.
        /// </summary>
        public static readonly StyledProperty<IList<InvitationCardPage>> PagesProperty = AvaloniaProperty.Register<ImageCarousel, IList<InvitationCardPage>>(nameof(Pages));
        private readonly StackPanel _indexButtons;
        private readonly global::Avalonia.Controls.Image _image;
        private readonly Button _leftButton;
        private readonly Button _rightButton;
        private readonly StackPanel _tips;
        private readonly TextBlock _tipsMessage;
        /// <summary>
        /// Index into Pages of the page on screen; NextPage and PreviewPage keep it in range by
        /// wrapping.
        /// </summary>
        private int _selectedIndex = 0;


        public IList<InvitationCardPage> Pages
        {
            get => GetValue(PagesProperty);
            set => SetValue(PagesProperty, value);
        }
        public event EventHandler<ImageChangedEventArgs> ImageChanged;
        public ImageCarousel()
        {
            InitializeComponent();

            // These lookups use the names in the axaml and work only after InitializeComponent has
            // loaded that markup.
            _indexButtons = this.FindControl<StackPanel>("index_buttons");
            _image = this.FindControl<global::Avalonia.Controls.Image>("image");
            _tips = this.FindControl<StackPanel>("tips");
            _leftButton = this.FindControl<Button>("left_button");
            _rightButton = this.FindControl<Button>("right_button");
            _leftButton.Click += (_, _) => PreviewPage();
            _rightButton.Click += (_, _) => NextPage();
            _tips = this.FindControl<StackPanel>("tips");
            _tipsMessage = this.FindControl<TextBlock>("tips_message");
            // A tap opens the page's TipsUrl when it is non-empty and then also runs
            // TappedTipsAction if one is set, so a page can use both.
            _tipsMessage.Tapped += (_, _) =>
            {
                if (!string.IsNullOrEmpty(Pages[_selectedIndex].TipsUrl))
                {
                    CefControl.OpenUrlInNative(Pages[_selectedIndex].TipsUrl);
                }
                Pages[_selectedIndex]?.TappedTipsAction?.Invoke();
            };
            SubscribePropertiesChange();
        }

        private void SubscribePropertiesChange()
        {
            // This observable reports changes of Pages on this control only, and the Sender check
            // confirms it; a null Pages builds zero bars.
            this.GetPropertyChangedObservable(PagesProperty).Subscribe(arg =>
            {
                if (arg.Sender == this)
                {
                    AddIndexButtons(Pages?.Count ?? 0);
                }
            });
        }

        /// <summary>
        /// Replaces all bars with one bar per page. The first bar starts checked and the others get
        /// a 12 px left gap; for example, count 3 gives tags 0, 1, 2 and margins 0, 12, 12. The Tag
        /// holds the page index that the handler and SetSelectImage read back.
        /// </summary>
        private void AddIndexButtons(int count)
        {
            _indexButtons.Children.Clear();
            for (var i = 0; i < count; i++)
            {
                var bar = new IndexSelectBar();
                if (i == 0)
                {
                    bar.IsChecked = true;
                }
                else
                {
                    bar.Margin = new Thickness(12, 0, 0, 0);
                }
                bar.Tag = i;
                // Only a bar becoming checked selects a page; unchecking is ignored.
                bar.IsCheckedChanged += delegate (object? sender, RoutedEventArgs e)
                {
                    if (bar.IsChecked.GetValueOrDefault())
                    {
                        SetSelectImage((int)((Control)sender).Tag);
                    }
                };
                _indexButtons.Children.Add(bar);
            }
            if (count > 0)
            {
                _selectedIndex = -1;
                SetSelectImage(0);
            }
        }

        private void SetSelectImage(int index)
        {
            if (_selectedIndex == index && _image.Source == Pages[index].Image)
            {
                return;
            }
            _selectedIndex = index;
            _image.Source = Pages[_selectedIndex].Image;
            // Checks the bar whose Tag equals the new index and stops at the first match; the
            // handler of that bar re-enters here and stops at the check above.
            foreach (var item in _indexButtons.Children.OfType<IndexSelectBar>())
            {
                if ((int)item.Tag == index)
                {
                    item.IsChecked = true;
                    break;
                }
            }
            // Listeners receive the whole page object, not just its image.
            ImageChanged?.Invoke(this, new ImageChangedEventArgs
            {
                NewImage = Pages[_selectedIndex]
            });
            // Only a null Tips hides the hint strip; an empty string still shows it.
            if (Pages[_selectedIndex].Tips == null)
            {
                _tips.IsVisible = false;
            }
            else
            {
                _tips.IsVisible = true;
                _tipsMessage.Text = Pages[_selectedIndex].Tips;
            }
        }

        private void NextPage()
        {
            // Wraps forward: with 4 pages, index 3 goes to 0.
            if (_selectedIndex >= Pages.Count - 1)//如果当前选择项已经是最后一项了
            {
                SetSelectImage(0);
            }
            else
            {
                SetSelectImage(_selectedIndex + 1);
            }
        }

        private void PreviewPage()
        {
            // Wraps backward: with 4 pages, index 0 goes to 3.
            if (_selectedIndex <= 0)//如果当前选择项已经是第一项了
            {
                SetSelectImage(Pages.Count - 1);
            }
            else
            {
                SetSelectImage(_selectedIndex - 1);
            }
        }

    }
}
