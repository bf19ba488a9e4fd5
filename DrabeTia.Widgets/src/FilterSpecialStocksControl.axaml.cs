/*
 * Keeps one shared FilterBlockMode in step with four checkboxes and a day-count box. UpdateUI
 * copies the mode into the controls, and UIToMode rebuilds the mode from them. OK reads the
 * controls, raises OkClick with that same mode object, then closes the host window through the
 * cancel path. Cancel closes the window and puts the controls back to the stored mode, dropping
 * any unconfirmed ticks. Enter and Escape route to OK and Cancel.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Glue;
using System;

namespace DrabeTia.Widgets
{
    public partial class FilterSpecialStocksControl : UserControl
    {
        /// <summary>
        /// Holds the last confirmed choice and is passed by reference to OkClick handlers, so later
        /// confirmations change the object those handlers received.
        /// </summary>
        private FilterBlockMode _filterBlockMode = new();

        /// <summary>
        /// Filled once in Initialize; every later use dereferences these fields with the
        /// null-forgiving operator.
        /// </summary>
        private CheckBox? _startBlock = null;
        private CheckBox? _scienceAndTechnologyBlock = null;
        private CheckBox? _stBlock = null;
        private CheckBox? _newBlock = null;
        private NumericTextBox? _listedDay = null;

        public event EventHandler<FilterBlockMode>? OkClick = null;

        public FilterSpecialStocksControl()
        {
            Initialize();
        }

        public void UpdateUI(FilterBlockMode? data)
        {
            // A non-null argument replaces the field, so the caller's own object is the one OK
            // later changes; null keeps the current mode.
            if (data != null)
                _filterBlockMode = data;

            _startBlock!.IsChecked = _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.FilterBlockStart);
            _scienceAndTechnologyBlock!.IsChecked = _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.FilterBlockSat);
            _stBlock!.IsChecked = _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.FilterBlockST);
            _newBlock!.IsChecked = _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.FilterBlockNew);
            _listedDay!.Value = _filterBlockMode.ListedDays;

            // Setting IsChecked also raises NewBlock_IsCheckedChanged when the value changes, and
            // that handler updates Focusable as well.
            if (_newBlock.IsChecked.HasValue)
                _listedDay.IsEnabled = _newBlock.IsChecked.Value;
        }


        public void FilterSpecialStocksControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Null event args are accepted because both handlers declare them nullable.
                    OkButton_Click(this, null);
                    break;
                case Key.Escape:
                    CancelButton_Click(this, null);
                    break;
            }
        }

        private void Initialize()
        {
            InitializeComponent();
            _startBlock = this.FindControl<CheckBox>(nameof(StartBlockCheckBox));
            _scienceAndTechnologyBlock = this.FindControl<CheckBox>(nameof(ScienceAndTechnologyBlockCheckBox));
            _stBlock = this.FindControl<CheckBox>(nameof(StBlockCheckBox));
            _newBlock = this.FindControl<CheckBox>(nameof(NewBlockCheckBox));
            _listedDay = this.FindControl<NumericTextBox>(nameof(ListedDayTextBlock));

            this._newBlock!.IsCheckedChanged += NewBlock_IsCheckedChanged;
        }

        private void UIToMode()
        {
            // Flags are only ever OR-ed in below, so an unticked box drops its flag only if
            // ClearData resets them first.
            _filterBlockMode.ClearData();
            if (_startBlock!.IsChecked.GetValueOrDefault())
                _filterBlockMode.FilterBlock |= FilterBlockEnum.FilterBlockStart;

            if (_scienceAndTechnologyBlock!.IsChecked.GetValueOrDefault())
                _filterBlockMode.FilterBlock |= FilterBlockEnum.FilterBlockSat;

            if (_stBlock!.IsChecked.GetValueOrDefault())
                _filterBlockMode.FilterBlock |= FilterBlockEnum.FilterBlockST;

            if (_newBlock!.IsChecked.GetValueOrDefault())
                _filterBlockMode.FilterBlock |= FilterBlockEnum.FilterBlockNew;

            // Stored even when the new-stock box is unticked; the markup limits the box to 1–20.
            _filterBlockMode.ListedDays = (int)_listedDay!.Value;
        }

        private void NewBlock_IsCheckedChanged(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            _listedDay!.IsEnabled = _newBlock?.IsChecked ?? false;
            _listedDay!.Focusable = _newBlock?.IsChecked ?? false;
        }

        private void CancelButton_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs? e)
        {
            if (this.VisualRoot is Window w)
                w.Close();

            // Runs even if the root is not a Window, so the controls still revert to the stored
            // mode.
            UpdateUI(_filterBlockMode);
        }

        private void OkButton_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs? e)
        {
            UIToMode();

            // Mode and controls already match here, so this mainly resyncs the day box's enabled
            // state.
            UpdateUI(_filterBlockMode);

            OkClick?.Invoke(this, _filterBlockMode);
            this.CancelButton_Click(sender, e);
        }
    }
}
