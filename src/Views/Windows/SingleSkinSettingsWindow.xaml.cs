using System;
using System.Windows;
using WindowsWidgets.Standard.Core.ViewModels.Controls.Entities.Windows;

namespace WindowsWidgets.WPF.Core.Views.Windows
{
    /// <summary>
    /// Interaction logic for SingleSkinSettingsWindow.xaml
    /// </summary>
    public partial class SingleSkinSettingsWindow : Window
    {
        private bool isClosed;

        /// <summary>
        /// Closes when its view model applies or cancels; closing from the frame counts as cancel.
        /// </summary>
        public SingleSkinSettingsWindow()
        {
            InitializeComponent();
            DataContextChanged += SingleSkinSettingsWindow_DataContextChanged;
            Closed += SingleSkinSettingsWindow_Closed;
        }

        private SingleSkinSettingsViewModel ViewModel => DataContext as SingleSkinSettingsViewModel;

        private void SingleSkinSettingsWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is SingleSkinSettingsViewModel oldViewModel)
            {
                oldViewModel.CommandApplySkin -= ViewModel_CommandApplySkin;
            }
            if (e.NewValue is SingleSkinSettingsViewModel newViewModel)
            {
                newViewModel.CommandApplySkin += ViewModel_CommandApplySkin;
            }
        }

        private void ViewModel_CommandApplySkin(bool isConfirmed)
        {
            if (!isClosed)
            {
                isClosed = true;
                Close();
            }
        }

        private void SingleSkinSettingsWindow_Closed(object sender, EventArgs e)
        {
            // Closed from the frame: tell the waiting caller the change was cancelled.
            if (!isClosed)
            {
                isClosed = true;
                ViewModel?.CancelCommand.Execute(null);
            }
        }
    }
}
