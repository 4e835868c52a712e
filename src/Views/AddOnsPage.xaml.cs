using System.Windows.Controls;

namespace WindowsWidgets.WPF.Core.Views
{
    /// <summary>
    /// Interaction logic for AddOnsPage.xaml
    /// </summary>
    public partial class AddOnsPage : UserControl
    {
        /// <summary>
        /// Code-behind only. Layout and bindings come from the XAML.
        /// </summary>
        public AddOnsPage()
        {
            InitializeComponent();
        }
    }
}
