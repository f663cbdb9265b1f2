/*
 * Event handlers for this resource dictionary's TextBox styles that limit and correct numeric
 * input. Preview handlers reject typed or pasted text by marking the event handled. Lost-focus
 * handlers call UpdateTarget when the text does not parse as a number, which puts the bound source
 * value back into the box. Other handlers move focus on Enter and select all text on focus or
 * click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PridaVex
{
    public partial class EGStyles : ResourceDictionary
    {
        public EGStyles()
        {
            InitializeComponent();
        }

        private void PositiveNumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Any run of non-digit characters rejects the typed text, so a minus sign or decimal
            // point is refused and only whole non-negative numbers can be entered.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }



        private void PositiveDecimalValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Builds the text as it would look once the input replaces the current selection, so
            // the whole result is checked. Example: "1.5" with "2" typed at caret 3 gives "1.52",
            // which passes; typing "." there gives "1.5.", which fails and is blocked.
            string trialText = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, e.Text);
            // An empty string also matches, so the box can be cleared.
            var regex = new System.Text.RegularExpressions.Regex(@"^\d*(\.?\d*)?$");
            e.Handled = !regex.IsMatch(trialText);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb == null)
                return;

            // Accepts an optional leading minus, then digits with an optional fraction, or a
            // fraction alone such as ".5"; "5." also passes. Text that fails is replaced with the
            // current source value rather than being pushed to the source.
            var dblRegex = @"^[-]?(?:\d+(?:\.\d*)?|\.\d+)$";
            if (!System.Text.RegularExpressions.Regex.IsMatch(tb.Text, dblRegex) ||
                string.IsNullOrEmpty(tb.Text))
            {
                BindingExpression b = tb.GetBindingExpression(TextBox.TextProperty);
                if (b != null)
                {
                    b.UpdateTarget();
                }
            }
        }
        
        /// <summary>
        /// Runs the same check when keyboard focus is lost.
        /// </summary>
        private void TextBox_LostKBFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter moves focus to the next element and wraps around at the end of the focus
                // scope; leaving the box this way also triggers the lost-focus handlers.
                var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                tRequest.Wrapped = true;
                ((TextBox)sender).MoveFocus(tRequest);
            }
        }
        
        private void TextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox txtValue = sender as TextBox;
            // TryParse uses the current culture, so the text it accepts can differ from what the
            // regex in TextBox_LostFocus accepts.
            if (!double.TryParse(txtValue.Text, out _))
            {
                BindingExpression b = txtValue.GetBindingExpression(TextBox.TextProperty);
                if (b != null)
                {
                    b.UpdateTarget();
                }
            }

        }

        /// <summary>
        /// Same restore-on-unparsable logic as TextBox_PreviewLostKeyboardFocus.
        /// </summary>
        private void DecimalTextBoxInDGCell_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox txtValue = sender as TextBox;
            if (!double.TryParse(txtValue.Text, out _))
            {
                BindingExpression b = txtValue.GetBindingExpression(TextBox.TextProperty);
                if (b != null)
                {
                    b.UpdateTarget();
                }
            }

        }

        /// <summary>
        /// This overload and the mouse overload below apply the same select-all to keyboard focus
        /// and mouse events.
        /// </summary>
        private void SelectAddress(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as TextBox)?.SelectAll();
        }

        /// <summary>
        /// Checks the clipboard text, not the data object being pasted. Anything other than 1 to 30
        /// digits cancels the paste and replaces the data with an empty string, so an empty
        /// clipboard is refused too.
        /// </summary>
        private void PositiveNumericTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            string clipboardText = Clipboard.GetText();
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[0-9]{1,30}$");
            if (!regex.IsMatch(clipboardText))
            {
                e.Handled = true;
                e.DataObject = new DataObject(typeof(string), "");
            }
        }

        private void SelectAddress(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox)?.SelectAll();
        }
    }

}
