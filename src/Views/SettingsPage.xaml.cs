using System.Windows.Controls;

namespace WindowsWidgets.WPF.Core.Views
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : UserControl
    {
        /// <summary>
        /// Code-behind only builds the XAML, and its data context comes from the parent.
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
