/*
 * Code-behind for a mode button that adds a bindable CornerRadius to its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Veldedor.Core.Model;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    /// Logique d'interaction pour ModeBtn.xaml
    /// </summary>
    public partial class ModeBtn : UserControl
    {
        /// <summary>
        /// The default is a CornerRadius of zero on every corner. WPF bindings call GetValue and
        /// SetValue directly, so logic added to the CLR wrapper below would be skipped.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ModeBtn), new PropertyMetadata(default(CornerRadius)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public ModeBtn()
        {
            this.InitializeComponent();
        }
    }
}
