/*
 * Builds the widget page from its XAML markup; the constructor only runs InitializeComponent, and
 * the class holds no other logic.
 */
using System.Windows.Controls;
using System.Windows;
using WindowsWidgets.Standard.Core.ViewModels.Pages.MainPages;

namespace WindowsWidgets.WPF.Core.Views
{
    /// <summary>
    /// Interaction logic for WidgetPage.xaml
    /// </summary>
    public partial class WidgetPage : UserControl
    {
        public WidgetPage()
        {
            InitializeComponent();
        }
    }
}
