/*
 * Holds the two RefPoint endpoints of a link with an integer Id, and raises PropertyChanged when
 * either endpoint is replaced.
 */
using Veldedor.Modules.Model;

namespace Veldedor.ViewModel
{
    public class DynamicLinkViewModel : BaseViewModel
    {
        private RefPoint _source;
        private RefPoint _dest;

        /// <summary>
        /// Id is a public field, not a property, so it sends no change notification and cannot
        /// serve as a WPF binding source.
        /// </summary>
        public int Id;
        public RefPoint Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                OnPropertyChanged("Source");
            }
        }
        
        public RefPoint Dest
        {
            get
            {
                return _dest;
            }
            set
            {
                _dest = value;
                OnPropertyChanged("Dest");
            }
        }
    }
}
