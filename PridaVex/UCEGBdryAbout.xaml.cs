/*
 * An about panel that shows the executing assembly's version once loaded and opens a license
 * document from the resources folder with its default application.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PridaVex
{
    /// <summary>
    /// UCEGBdryAbout.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCEGBdryAbout : UserControl
    {
        public UCEGBdryAbout()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Version.ToString prints all defined components, for example 1.2.0.0.
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            lblVersionInfo.Content = version.ToString();
        }

        private void BtnEULA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the file is missing, Process.Start throws and the catch below reports it in a
                // dialog.
                string eulaPath = Path.Combine(EGBase.EGEnvironment.ResourcesPath, "BeEULA.rtf");

                var psInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = eulaPath,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psInfo);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open EULA: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
    }
}
