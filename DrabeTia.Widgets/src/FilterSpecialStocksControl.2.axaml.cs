/*
 * Dialog content for choosing which special stock groups to filter: four check boxes map to
 * FilterBlockEnum flags, and a numeric box holds a listed-days value. UpdateUI copies a
 * FilterBlockMode into the controls, and UIToMode writes the controls back into that same
 * instance. OK commits, raises OkClick with that instance and closes the host window. Cancel
 * closes the window and redraws the stored mode. Enter and Escape map to OK and Cancel.
 */
using System;
using DrabeTia.Glue;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public partial class FilterSpecialStocksControl : UserControl
    {
        public event EventHandler<FilterBlockMode> OkClick;
        /// <summary>
        /// Holds the caller's object after UpdateUI, so OK edits it in place and OkClick hands back
        /// the same reference.
        /// </summary>
        private FilterBlockMode _filterBlockMode = new FilterBlockMode();
        private CheckBox _startBlock;
        private CheckBox _scienceAndTechnologyBlock;
        private CheckBox _stBlock;
        private CheckBox _newBlock;
        private NumericTextBox _listedDay;

        public FilterSpecialStocksControl()
        {
            InitializeComponent();
        }

        public void UpdateUI(FilterBlockMode data)
        {
            // A null argument keeps the previously held mode, which at first is a fresh instance.
            if (!ReferenceEquals(data, null))
            {
                _filterBlockMode = data;
            }

            _startBlock.IsChecked = _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.PreliminaryTrials);
            _scienceAndTechnologyBlock.IsChecked =
                _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STAR);
            _stBlock.IsChecked = _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ST);
            _newBlock.IsChecked = _filterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NEW);
            _listedDay.Value = _filterBlockMode.ListedDays;
            // IsChecked was just set from a bool, so it has a value here, and the listed-days box
            // is enabled exactly when the NEW flag is set.
            if (_newBlock.IsChecked.HasValue)
            {
                _listedDay.IsEnabled = _newBlock.IsChecked.Value;
            }
        }

        public void FilterSpecialStocksControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Passes null event args; neither handler reads them.
                    OkButton_Click(this, null);
                    break;
                case Key.Escape:
                    CancelButton_Click(this, null);
                    break;
            }
        }

        private void UIToMode()
        {
            // ClearData runs first, and each checked box then ORs in its flag. Example: STAR and
            // ST checked give STAR | ST on top of the cleared state.
            _filterBlockMode.ClearData();
            if (_startBlock.IsChecked.GetValueOrDefault())
            {
                _filterBlockMode.FilterBlock =
                    _filterBlockMode.FilterBlock | FilterBlockEnum.PreliminaryTrials;
            }

            if (_scienceAndTechnologyBlock.IsChecked.GetValueOrDefault())
            {
                _filterBlockMode.FilterBlock =
                    _filterBlockMode.FilterBlock | FilterBlockEnum.STAR;
            }

            if (_stBlock.IsChecked.GetValueOrDefault())
            {
                _filterBlockMode.FilterBlock = _filterBlockMode.FilterBlock | FilterBlockEnum.ST;
            }

            if (_newBlock.IsChecked.GetValueOrDefault())
            {
                _filterBlockMode.FilterBlock = _filterBlockMode.FilterBlock | FilterBlockEnum.NEW;
            }

            _filterBlockMode.ListedDays = (int)_listedDay.Value;
        }

        private void NewBlock_Unchecked(object sender, RoutedEventArgs e)
        {
            _listedDay.IsEnabled = false;
            _listedDay.Focusable = false;
        }

        private void NewBlock_Checked(object sender, RoutedEventArgs e)
        {
            _listedDay.IsEnabled = true;
            _listedDay.Focusable = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes only when the control sits directly in a Window. UpdateUI then resets the
            // boxes from the stored mode, discarding any unsaved edits.
            Window window = VisualRoot as Window;
            window?.Close();
            UpdateUI(_filterBlockMode);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Writes the controls into the mode before raising OkClick, so handlers see the new
            // selection. Closing is delegated to the cancel path.
            UIToMode();
            UpdateUI(_filterBlockMode);
            OkClick?.Invoke(this, _filterBlockMode);
            CancelButton_Click(sender, e);
        }
    }
}
