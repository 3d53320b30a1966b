#region

using System.Windows;
using System.Windows.Input;
using Veldedor.Core.ViewModel;

#endregion

namespace Veldedor.Core.View
{
    /// <summary>
    /// Interaction logic for ScreenLauncher.xaml
    /// </summary>
    public partial class ScreenLauncher : Window
    {
        /// <summary>
        /// Throws InvalidCastException if DataContext has been set to another type.
        /// </summary>
        public ScreenLauncherViewModel ViewModel
        {
            get { return (ScreenLauncherViewModel) DataContext; }
            set { DataContext = value; }
        }

        public ScreenLauncher(string version)
        {
            InitializeComponent();
            DataContext = new ScreenLauncherViewModel(version);
        }

        /// <summary>
        /// Starts the update check; call it after OnUpdateEnded has been set on the view model,
        /// since the checks use it.
        /// </summary>
        public void Init()
        {
            ViewModel.Init();
        }

        /// <summary>
        /// The owner sets CloseCommand after DataContext and its setter raises nothing, so the
        /// command is read at touch time rather than bound.
        /// </summary>
        private void OnCloseTouch(object sender, MouseButtonEventArgs e)
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }
}
