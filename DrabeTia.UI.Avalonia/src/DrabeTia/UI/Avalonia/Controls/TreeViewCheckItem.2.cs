/*
 * Builds a tree item whose header is a checkbox followed by a label, and re-raises the checkbox's
 * checking changes and the item's selection changes as its own events, with the item as sender.
 * The constructor creates both child controls, places them in a docked panel that becomes the
 * header, and hooks the handlers; Content and IsChecked then pass straight through to the label
 * and the checkbox.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class TreeViewCheckItem : TreeViewItem, IStyleable
    {
        #region Properties

        private readonly PrivotecCheckBox _checkBox;
        private readonly Label _contentLabel;

        #endregion

        #region Constructors

        public TreeViewCheckItem()
        {
            _checkBox = new PrivotecCheckBox
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left
            };
            _contentLabel = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // These two subscriptions are the only source of the item's Checked and UnChecked
            // events.
            _checkBox.Checked += CheckBox_Checked;
            _checkBox.Unchecked += CheckBox_Unchecked;
            //创建Header面板
            var samePane = new DockPanel();
            DockPanel.SetDock(_checkBox, Dock.Left);
            DockPanel.SetDock(_contentLabel, Dock.Left);
            samePane.Children.Add(_checkBox);
            samePane.Children.Add(_contentLabel);
            // The whole panel becomes the header, so the text beside the checkbox is set through
            // the Content property below, not through the base content.
            Header = samePane;
            //对选项改变进行监听
            PropertyChanged += (sender, args) =>
            {
                if (args.Property == IsSelectedProperty)
                    SelectionIndexChanged(args);
            };
        }

        #endregion

        #region Events

        public new event EventHandler<RoutedEventArgs> Checked;

        public new event EventHandler<RoutedEventArgs> UnChecked;

        public new event EventHandler<AvaloniaPropertyChangedEventArgs> Selected;

        public new event EventHandler<AvaloniaPropertyChangedEventArgs> UnSelected;

        #endregion

        #region Getter/Setter

        /// <summary>
        /// Styles are matched as for TreeViewItem, so this item takes the same theme and template
        /// as a plain tree item.
        /// </summary>
        Type IStyleable.StyleKey => typeof(TreeViewItem);

        public bool IsChecked
        {
            // An indeterminate (null) checkbox state reads as false.
            get => _checkBox.IsChecked.GetValueOrDefault();
            set => _checkBox.IsChecked = value;
        }

        public new object? Content
        {
            get => _contentLabel.Content;
            set => _contentLabel.Content = value;
        }
        #endregion

        #region Events handlers

        private void CheckBox_Checked(object? sender, RoutedEventArgs e)
        {
            Checked?.Invoke(this, e);
        }

        private void CheckBox_Unchecked(object? sender, RoutedEventArgs e)
        {
            UnChecked?.Invoke(this, e);
        }

        /// <summary>
        /// The handler ignores the values in the args and decides from this item's current
        /// IsSelected; while the item is hidden it raises neither event.
        /// </summary>
        private void SelectionIndexChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (!IsVisible)
                return;

            if (IsSelected)
            {
                Selected?.Invoke(this, args);
            }
            else
            {
                UnSelected?.Invoke(this, args);
            }
        }
        #endregion
    }
}
