/*
 * Loads the page markup, fills the named-control fields by lookup, then wires the three option
 * grids so each grid's scroll events call setters on the others. Vertical changes in any of the
 * three grids go to the other two. Horizontal moves pass only between the call and put grids.
 * Every resize also scrolls both of those grids horizontally to an end.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using System.Diagnostics.CodeAnalysis;
using DrabeTia.UI.Avalonia;

namespace DrabeTia.Page.Pages
{
    public class OptionPage : PrivotecControl
    {
        /// <summary>
        /// Filled by InitializeComponent from the matching Name in the markup. A field stays null
        /// when no element of that name and type is found.
        /// </summary>
        internal PrivotecComboBox cmbExchange;
        internal PrivotecComboBox cmbKind;
        internal SecurityGridWidget gridSecurity;
        internal PrivotecComboBox cmbExpire;
        internal SecurityGridWidget gridCallOptions;
        internal SecurityGridWidget gridExercisePrice;
        internal SecurityGridWidget gridPutOptions;

        public OptionPage()
        {
            this.InitializeComponent();
            // None of the scroll handlers is attached unless all four grids were found.
            if (gridSecurity != null && gridCallOptions != null && gridPutOptions != null && gridExercisePrice != null)
            {
                gridCallOptions.SetDataGridColumnOper(false, false, false);
                gridPutOptions.SetDataGridColumnOper(false, false, false);
                gridExercisePrice.SetDataGridColumnOper(false, false, false);

                gridCallOptions.VScrollValueChanged += (value) =>
                {
                    gridPutOptions.SetVScrollValue(value);
                    gridExercisePrice.SetVScrollValue(value);
                };
                // The strike grid gets no horizontal handler, and its horizontal bar is hidden in
                // the markup.
                gridCallOptions.OptionHScrollMoved += (value) =>
                {
                    gridPutOptions.OptionMoveHScroll(value);
                };

                gridExercisePrice.VScrollValueChanged += (value) =>
                {
                    gridCallOptions.SetVScrollValue(value);
                    gridPutOptions.SetVScrollValue(value);
                };

                gridPutOptions.VScrollValueChanged += (value) =>
                {
                    gridCallOptions.SetVScrollValue(value);
                    gridExercisePrice.SetVScrollValue(value);
                };
                gridPutOptions.OptionHScrollMoved += (value) =>
                {
                    gridCallOptions.OptionMoveHScroll(value);
                };
            }
            // This is registered outside the guard, so the null-conditional calls let a resize
            // pass when a grid is missing.
            SizeChanged += (sender, e) =>
            {
                gridCallOptions?.MoveHScrollToEnd(false);
                gridPutOptions?.MoveHScrollToEnd(true);
            };
        }

        [MemberNotNull(nameof(cmbExchange), nameof(cmbKind), nameof(gridSecurity), nameof(cmbExpire), nameof(gridCallOptions), nameof(gridExercisePrice), nameof(gridPutOptions))]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            cmbExchange = this.FindNameScope()?.Find<PrivotecComboBox>(nameof(cmbExchange));
            cmbKind = this.FindNameScope()?.Find<PrivotecComboBox>(nameof(cmbKind));
            gridSecurity = this.FindNameScope()?.Find<SecurityGridWidget>(nameof(gridSecurity));
            cmbExpire = this.FindNameScope()?.Find<PrivotecComboBox>(nameof(cmbExpire));
            gridCallOptions = this.FindNameScope()?.Find<SecurityGridWidget>(nameof(gridCallOptions));
            gridExercisePrice = this.FindNameScope()?.Find<SecurityGridWidget>(nameof(gridExercisePrice));
            gridPutOptions = this.FindNameScope()?.Find<SecurityGridWidget>(nameof(gridPutOptions));
        }
    }
}
