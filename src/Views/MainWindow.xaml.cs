using System.ComponentModel;

namespace WindowsWidgets.WPF.Core.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow 
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing is always cancelled and the window hides instead, so the instance stays
        /// registered for reuse.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
