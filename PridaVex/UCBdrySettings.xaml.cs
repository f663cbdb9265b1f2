using EGBase;
using System.Windows;
using System.Windows.Controls;

namespace PridaVex
{
    /// <summary>
    /// Settings view; its DataContext is the SettingsViewModel copy being edited.
    /// </summary>
    public partial class UCBdrySettings : UserControl
    {
        public UCBdrySettings()
        {
            InitializeComponent();
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SettingsViewModel)?.ResetToDefaults();
        }
    }
}
