/*
 * Auto-complete box whose template pairs a text box with an icon button; clicking the icon opens
 * or closes the suggestion list popup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class PrivotecCompleteBox : AutoCompleteBox
    {
        public PrivotecCompleteBox()
        {
            InitializeComponent();
        }
        private void PART_Icon_Click(object sender, RoutedEventArgs e)
        {
            // IsDropDownOpen is bound two-way to PART_Popup.IsOpen, so flipping it shows or hides
            // the list.
            IsDropDownOpen = !IsDropDownOpen;
        }
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
        }
        protected override void OnTextInput(global::Avalonia.Input.TextInputEventArgs e)
        {
        }
    }
}
