/*
 * View model holding the two end points of a link, raising a change notification when either end
 * is set.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Veldedor.Modules.Model;
using Veldedor.Properties;

namespace Veldedor.ViewModel
{
    public class DynamicLinkViewModel : BaseViewModel
    {
        /// <summary>
        /// A plain field, so changing it raises no notification and bindings will not see updates.
        /// </summary>
        public int Id;
        private RefPoint _source;
        private RefPoint _dest;

        public RefPoint Source
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged();
            }
        }

        public RefPoint Dest
        {
            get { return _dest; }
            set
            {
                _dest = value;
                OnPropertyChanged();
            }
        }
    }
}
