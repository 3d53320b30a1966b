using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Veldedor.Model;
using Veldedor.Properties;

namespace Veldedor.ViewModel
{
    /// <summary>
    /// Base for bindable view models; the commands are settable properties that raise no change
    /// notification.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        #region Commands

        public ICommand CloseCommand { get; set; }
        public ICommand TouchCommand { get; set; }
        #endregion
        #region Public events

        /// <summary>
        ///     Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Public Events

        #region Getters and Setters

        /// <summary>
        ///     Raises the PropertyChanged event for the given property.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot leave a null delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion // Getters and Setters
    }
}
