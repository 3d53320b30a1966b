using System.Windows.Controls;
using Veldedor.Core.View;
using Veldedor.Core.ViewModel;
using Veldedor.ViewModel;

namespace Veldedor.View
{
    /// <summary>
    /// Interaction logic for Modes.xaml
    /// </summary>
    public partial class Modes : UserControl
    {
        /// <summary>
        /// Typed view over DataContext; returns null if another type is assigned.
        /// </summary>
        public ModesViewModel ViewModel
        {
            get { return DataContext as ModesViewModel; }
            set { DataContext = value; }
        }

        public Modes()
        {
            InitializeComponent();
            // The view model comes through DataContext: the shell passes its ModesViewModel, whose
            // TouchEvent it listens to.
        }
    }
}
