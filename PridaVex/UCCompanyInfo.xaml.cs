/*
 * Two hyperlink handlers that pass the link's URI to the system's default handler, mark the
 * navigation handled when the process starts, and show an error dialog if starting it throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PridaVex
{
    /// <summary>
    /// UCCompanyInfo.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCCompanyInfo : UserControl
    { 
        public UCCompanyInfo()
        {
            InitializeComponent();
        }

        private void RequestNavigate_CompanyURL(object sender, RequestNavigateEventArgs e)
        {
            // Open the URL in the default web browser.
            try
            {
                // UseShellExecute makes the URI open with its registered application, such as a
                // browser or mail client, instead of being run as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = e.Uri.AbsoluteUri,
                    UseShellExecute = true
                });
                // Handled is set only after a successful start; after a failure it stays unset.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open link: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Same logic as the company link; the URI's scheme decides which application opens it.
        /// </summary>
        private void RequestNavigate_SupportContact(object sender, RequestNavigateEventArgs e)
        {
            // Open the URL with the default handler.
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = e.Uri.AbsoluteUri,
                    UseShellExecute = true
                });
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open link: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }




    }
}
