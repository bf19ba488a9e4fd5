/*
 * Wraps a tree node so that its header shows a checkbox followed by a label. Changes to the
 * checkbox become Checked and UnChecked events sent from the node. Selection changes arrive
 * through a class-wide IsSelected change stream, which the node filters to itself and to visible
 * states before raising Selected or UnSelected.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace DrabeTia.UI.Avalonia.Controls;

/// <summary>
///  自定义TreeView中的节点，可以带CheckBox
/// </summary>
public class TreeViewCheckItem : TreeViewItem
{
	private readonly PrivotecCheckBox _checkBox;
	private readonly Label _contentLabel;
	private IDisposable? _selectionSubscription;


	public event EventHandler<RoutedEventArgs>? Checked;
	public event EventHandler<RoutedEventArgs>? UnChecked;

	public event EventHandler<AvaloniaPropertyChangedEventArgs>? Selected;
	public event EventHandler<AvaloniaPropertyChangedEventArgs>? UnSelected;

	/// <summary>
	/// Reuses the TreeViewItem style key, so the base theme and template style this subclass.
	/// </summary>
	protected override Type StyleKeyOverride => typeof(TreeViewItem);

	public bool IsChecked
	{
		// An indeterminate (null) state reads as false.
		get => _checkBox.IsChecked.GetValueOrDefault();
		set => _checkBox.IsChecked = value;
	}

	/// <summary>
	/// Redirects Content into the header label, leaving the checkbox in place.
	/// </summary>
	public new object? Content
	{
		get => _contentLabel.Content;
		set => _contentLabel.Content = value;
	}

	public TreeViewCheckItem()
	{
		_checkBox = new PrivotecCheckBox
		{
			HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Left,
			HorizontalContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Left
		};
		_contentLabel = new Label
		{
			HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Left,
			HorizontalContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Left,
			VerticalContentAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
			VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Stretch
		};

		
		_checkBox.IsCheckedChanged += CheckBox_IsCheckedChanged;
		var panel = new DockPanel
		{
		};
		// Both children dock left, so their add order puts the checkbox before the label.
		DockPanel.SetDock(_checkBox, Dock.Left);
		DockPanel.SetDock(_contentLabel, Dock.Left);
		panel.Children.Add(_checkBox);
		panel.Children.Add(_contentLabel);
		this.Header=panel;
		// This stream fires for every TreeViewItem instance, so the handler must check the sender.
		_selectionSubscription = IsSelectedProperty.Changed.Subscribe(SelectionIndexChanged);
	}

	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);
		_selectionSubscription ??= IsSelectedProperty.Changed.Subscribe(SelectionIndexChanged);
	}

	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnDetachedFromVisualTree(e);
		_selectionSubscription?.Dispose();
		_selectionSubscription = null;
	}

	private void CheckBox_IsCheckedChanged(object? sender, RoutedEventArgs e)
	{
		if (sender is PrivotecCheckBox) {
			if (sender is PrivotecCheckBox cb)
			{
				// A null state raises neither event, and the node rather than the checkbox is the
				// sender.
				if (cb.IsChecked == true)
				{
					Checked?.Invoke(this, e);
				}
				else if (cb.IsChecked == false)
				{
					UnChecked?.Invoke(this, e);
				}
			}
		}
	}
	

	#region 控制选中与取消  

	private void SelectionIndexChanged(AvaloniaPropertyChangedEventArgs args)
	{
		if (!ReferenceEquals(args.Sender, this))
			return;
		// A selection change made while the node is hidden is dropped and never reported later.
		if (!IsVisible)
			return;
		if (IsSelected)
			Selected?.Invoke(this, args);
		else
			UnSelected?.Invoke(this, args);
	}

	#endregion
}
