/*
 * Builds the skin page from its XAML markup; the constructor only runs InitializeComponent, and
 * the class adds no logic of its own.
 */
using System.Windows.Controls;
using System.Windows;
using WindowsWidgets.Standard.Core.ViewModels.Pages.MainPages;
using Windows.Services.Store;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using Windows.ApplicationModel;

namespace WindowsWidgets.WPF.Core.Views
{
    /// <summary>
    /// Interaction logic for SkinPage.xaml
    /// </summary>
    public partial class SkinPage : UserControl
    {
        public SkinPage()
        {
            InitializeComponent();
        }
    }
}
