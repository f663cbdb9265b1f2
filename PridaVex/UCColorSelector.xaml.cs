/*
 * A user control that exposes PolyColor as a dependency property, which binds two-way by default
 * and defaults to red, and copies each new value into colorPicker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PridaVex
{
    /// <summary>
    /// UCColorSelector.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCColorSelector : UserControl
    {
        public static readonly DependencyProperty PolyColorProperty = DependencyProperty.Register(
            "PolyColor", typeof(Color), typeof(UCColorSelector),
            new FrameworkPropertyMetadata(Colors.Red, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPolyColorChanged));

        public UCColorSelector()
        {
            InitializeComponent();
        }

        public Color PolyColor
        {
            get { return (Color)GetValue(PolyColorProperty); }
            set { SetValue(PolyColorProperty, value); }
        }

        /// <summary>
        /// Runs only when the value changes, so the default red is not pushed into the picker at
        /// construction.
        /// </summary>
        private static void OnPolyColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCColorSelector selector = (UCColorSelector)d;
            if (e.NewValue is Color newColor)
            {
                // Skips the assignment when the picker already holds this color.
                if (selector.colorPicker.SelectedColor != newColor)
                    selector.colorPicker.SelectedColor = newColor;
            }
        }
    }
}
