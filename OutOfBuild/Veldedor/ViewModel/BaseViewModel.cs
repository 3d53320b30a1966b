/*
 * Base for view models: two settable commands plus a PropertyChanged raiser that derived setters
 * call so bindings refresh.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Veldedor.Properties;

namespace Veldedor.ViewModel
{
    public abstract class BaseViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public ICommand CloseCommand { get; set; }
        public ICommand TouchCommand { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
