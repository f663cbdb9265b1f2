/*
 * Hosts a caller-supplied UserControl in a window with the caller's title and raises one of four
 * button events that the caller subscribes to. Each button handler raises its event before acting,
 * and all but Apply then close the window. Escape closes the window without raising any event. The
 * constructor first shows the button panel that matches the style, then overrides that choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PridaVex
{
    public enum DlgButtonStyle { OKAndCancel, Close, ApplyClose }

    /// <summary>
    /// Interaction logic for EGDlgHost.xaml
    /// </summary>
    public partial class EGDlgHost : Window
    {
        public EGDlgHost(string title, UserControl uc, DlgButtonStyle bc)
        {
            InitializeComponent();

            ccHost.Content = uc;
            uc.HorizontalAlignment = HorizontalAlignment.Stretch;
            uc.VerticalAlignment = VerticalAlignment.Stretch;
            this.UpdateLayout();

            Title = title;

            // Exactly one panel matches the chosen style; the rest are set to Hidden, which keeps
            // their layout space instead of collapsing it.
            spOkCancel.Visibility = bc == DlgButtonStyle.OKAndCancel ? Visibility.Visible : Visibility.Hidden;
            spClose.Visibility = bc == DlgButtonStyle.Close ? Visibility.Visible : Visibility.Hidden;
            spApplyClose.Visibility = bc == DlgButtonStyle.ApplyClose ? Visibility.Visible : Visibility.Hidden;


            // These assignments run after the style-based ones and replace them, so for every
            // value of bc the window ends with the trial suffix in its title, a light gray
            // background and only the Close panel visible.
            Title = title + " (Trial mode)";
            this.Background = Brushes.LightGray;

            // Keep buttons normal
            spOkCancel.Visibility = Visibility.Hidden;
            spClose.Visibility = Visibility.Visible;
            spApplyClose.Visibility = Visibility.Hidden;
        }

        public event RoutedEventHandler CancelClicked;
        public event RoutedEventHandler CloseClicked;
        public event RoutedEventHandler ApplyClicked;
        public event RoutedEventHandler OKClicked;


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelClicked != null) CancelClicked(this, e);
            this.Close();
        }

        /// <summary>
        /// OK is disabled only when a handler is attached, just before OKClicked is raised; the
        /// window closes either way.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (OKClicked != null)
            {
                btnOK.IsEnabled = false;
                OKClicked(this, e);
            }
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseClicked != null) CloseClicked(this, e);
            this.Close();
        }

        /// <summary>
        /// Apply raises its event but leaves the window open, unlike the other buttons.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (ApplyClicked != null) ApplyClicked(this, e);
        }

        /// <summary>
        /// Escape closes the window without raising CancelClicked or CloseClicked, so subscribers
        /// are not told of this way of closing.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
