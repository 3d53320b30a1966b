/*
 * Code-behind for a WPF button control whose view model lives in DataContext, and which re-applies
 * that view model's ButtonState once the control has loaded.
 */
#region using

using System.Windows.Controls;
using RallaTro.ViewModel.UiElements.Button;

#endregion

namespace RallaTro.View.UiElements.Button
{
    /// <summary>
    ///     Interaction logic for PoiListBtn.xaml
    /// </summary>
    public partial class PoiListBtn : UserControl
    {
        public PoiListBtn()
        {
            InitializeComponent();
            // Queued at Loaded priority so the ButtonState setter runs again after bindings exist;
            // DataContext must hold a PoiListBtnViewModel by then.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (System.Action) (() => ViewModel.ButtonState = ViewModel.ButtonState));
        }

        public PoiListBtnViewModel ViewModel
        {
            // Gives null when DataContext is unset or holds another type.
            get { return DataContext as PoiListBtnViewModel; }
            set { DataContext = value; }
        }
    }
}
