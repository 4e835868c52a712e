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
        /// Closing is always cancelled, so the window is never closed from its frame and the
        /// instance stays registered for reuse.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }
    }
}
