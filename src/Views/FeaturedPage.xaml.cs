using System.Windows.Controls;

namespace WindowsWidgets.WPF.Core.Views
{
    /// <summary>
    /// Interaction logic for FeaturedPage.xaml
    /// </summary>
    public partial class FeaturedPage : UserControl
    {
        /// <summary>
        /// Code-behind only. Layout and bindings come from the XAML.
        /// </summary>
        public FeaturedPage()
        {
            InitializeComponent();
        }
    }
}
