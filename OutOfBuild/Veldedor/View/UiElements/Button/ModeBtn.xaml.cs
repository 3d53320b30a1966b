/*
 * Code-behind for a button control that adds a bindable CornerRadius, stored through WPF's
 * dependency property system.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    public partial class ModeBtn : UserControl
    {
        /// <summary>
        /// The default is a zero radius on every corner, so the button stays square until styled or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), typeof(ModeBtn), new PropertyMetadata(default(CornerRadius)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius) GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public ModeBtn()
        {
            InitializeComponent();
        }
    }
}
