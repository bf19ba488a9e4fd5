/*
 * Backs a phone-number input control whose whole appearance comes from the style template in its
 * markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class PhoneTextBox : UserControl
    {
        public PhoneTextBox()
        {

            // Loads the markup, so without this call the style and template defined there never
            // apply.
            this.InitializeComponent();
        }
    }
}
