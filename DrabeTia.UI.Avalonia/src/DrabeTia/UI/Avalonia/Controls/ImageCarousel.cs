/*
 * Shows one InvitationCardPage image at a time, with a row of IndexSelectBar radio buttons and
 * left and right buttons for moving between pages. Setting Pages rebuilds the index row and shows
 * the first page. Every selection path (a checked index button, an arrow click or the initial
 * build) goes through SetSelectImage. SetSelectImage updates the image and the tips panel, then
 * raises ImageChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Privotec.Sdk;
using DrabeTia.Glue;
namespace DrabeTia.UI.Avalonia.Controls;

public partial class ImageCarousel : UserControl
{
    /// <summary>
    /// Styled property, so Pages can be bound; changes for this instance are picked up by
    /// SubscribePropertiesChange.
    /// </summary>
    public static readonly StyledProperty<IList<InvitationCardPage>?> PagesProperty =
        AvaloniaProperty.Register<ImageCarousel, IList<InvitationCardPage>?>(nameof(Pages));

    public IList<InvitationCardPage>? Pages
    {
        get => GetValue(PagesProperty);
        set => SetValue(PagesProperty, value);
    }

    public event EventHandler<ImageChangedEventArgs> ImageChanged;

    private readonly StackPanel _indexButtons;
    private readonly Image _image;
    private readonly Button _leftButton;
    private readonly Button _rightButton;
    private readonly StackPanel _tips;
    private readonly TextBlock _tipsMessage;

    private void SubscribePropertiesChange()
    {
        // Changed is a static observable shared by every ImageCarousel, so the sender check stops
        // one control's Pages change from rebuilding another's buttons. A null Pages gives a count
        // of zero, which only clears the row.
        PagesProperty.Changed.Subscribe(arg =>
        {
            if (arg.Sender == this)
            {
                AddIndexButtons(Pages?.Count ?? 0);
            }
        });
    }

    private void AddIndexButtons(int count)
    {
        _indexButtons.Children.Clear();
        for (var i = 0; i < count; i++)
        {
            var button = new IndexSelectBar();
            // The first button is checked before its Checked handler is attached, so no event
            // fires here; the explicit SetSelectImage(0) below does the display. The other buttons
            // get a 12-unit left gap.
            if (i == 0)
            {
                button.IsChecked = true;
            }
            else
            {
                button.Margin = new Thickness(12, 0, 0, 0);
            }

            // The Tag carries the page index that both the Checked handler and SetSelectImage use
            // to match a button to a page.
            button.Tag = i;
            button.Checked += (sender, e) => { SetSelectImage((int) (((Control) sender!).Tag ?? 0)); };
            _indexButtons.Children.Add(button);
        }

        if (count > 0)
        {
            SetSelectImage(0);
        }
    }

    private int _selectedIndex;

    private void SetSelectImage(int index)
    {
        // Skips the work when the same page is already shown. Comparing the image source as well
        // means a new Pages list with a different image at the current index still redraws.
        if (_selectedIndex == index && _image.Source == Pages[index].Image)
        {
            return;
        }

        _selectedIndex = index;
        // IndexSelectBar derives from RadioButton, so this finds the index buttons and checks the
        // one whose Tag matches, keeping the row in step when the change came from an arrow.
        foreach (var child in _indexButtons.Children.OfType<RadioButton>())
        {
            if ((int) (child.Tag ?? 0) == index)
            {
                child.IsChecked = true;
                break;
            }
        }

        _image.Source = Pages[_selectedIndex].Image;
        ImageChanged?.Invoke(this, new ImageChangedEventArgs {NewImage = Pages[_selectedIndex]});
        // A page with null Tips hides the tips panel; otherwise the panel shows its text.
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
        // Wraps around: with 3 pages, index 2 goes back to 0.
        if (_selectedIndex >= Pages.Count - 1)
        {
            SetSelectImage(0);
            return;
        }

        SetSelectImage(_selectedIndex + 1);
    }

    private void PreviewPage()
    {
        // Wraps around: with 3 pages, index 0 goes to 2.
        if (_selectedIndex <= 0)
        {
            SetSelectImage(Pages.Count - 1);
            return;
        }

        SetSelectImage(_selectedIndex - 1);
    }

    private void LeftButton_Click(object? sender, RoutedEventArgs e)
    {
        PreviewPage();
    }

    private void RightButton_Click(object? sender, RoutedEventArgs e)
    {
        NextPage();
    }

    private void Tips_Tapped(object? sender, RoutedEventArgs e)
    {
        // A null or empty TipsUrl opens nothing, but the page's TappedTipsAction still runs
        // afterwards.
        if (!string.IsNullOrEmpty(Pages[_selectedIndex].TipsUrl))
        {
            CefControl.OpenUrlInNative(Pages[_selectedIndex].TipsUrl);
        }

        Pages[_selectedIndex]?.TappedTipsAction?.Invoke();
    }
}

public class ImageChangedEventArgs : EventArgs
{
    public InvitationCardPage NewImage { get; set; }
}
