/*
 * Holds the four filter button view models, each built inline with a label, a POI category type
 * and corner radii, and exposes them as bindable properties. Each setter replaces the whole button
 * and raises change notification under that property's own name. Initialize is called after
 * construction to set the starting state of each button's inner POI view model; a button assigned
 * through a setter after that call keeps whatever state it came with.
 */
using Veldedor.Model;
using Veldedor.ViewModel.UiElements.Button;
using Veldedor.Core.Model;
using System.Windows;

namespace Veldedor.ViewModel
{
    /// <summary>
    /// The four category filter buttons for the map.
    /// </summary>
    public class FiltersViewModel : BaseViewModel
    {
        public FilterBtnViewModel LogBtn
        {
            get { return _logBtn; }
            set
            {
                _logBtn = value;
                // The string must match the property name exactly, or bound views will not refresh
                // when the button is replaced; the three setters below follow the same rule.
                OnPropertyChanged("LogBtn");
            }
        }

        public FilterBtnViewModel MobBtn
        {
            get { return _mobBtn; }
            set
            {
                _mobBtn = value;
                OnPropertyChanged("MobBtn");
            }
        }

        public FilterBtnViewModel EcoBtn
        {
            get { return _ecoBtn; }
            set
            {
                _ecoBtn = value;
                OnPropertyChanged("EcoBtn");
            }
        }

        public FilterBtnViewModel EquBtn
        {
            get { return _equBtn; }
            set
            {
                _equBtn = value;
                OnPropertyChanged("EquBtn");
            }
        }

        #region private fields

        /// <summary>
        /// Only Log's top-left and Equ's top-right corners are rounded (radius 5); Mob and Eco are
        /// square on all sides.
        /// </summary>
        private FilterBtnViewModel _equBtn = new FilterBtnViewModel() { CornerRadius = new CornerRadius(0, 5, 0, 0), Text = "EQUIPEMENTS", Type = EPoiPicto.Equipement };
        private FilterBtnViewModel _logBtn = new FilterBtnViewModel() { CornerRadius = new CornerRadius(5, 0, 0, 0), Text = "LOGEMENTS", Type = EPoiPicto.Logement };
        private FilterBtnViewModel _mobBtn = new FilterBtnViewModel() { CornerRadius = new CornerRadius(0, 0, 0, 0), Text = "MOBILITE", Type = EPoiPicto.Mobilité };
        private FilterBtnViewModel _ecoBtn = new FilterBtnViewModel() { CornerRadius = new CornerRadius(0, 0, 0, 0), Text = "ECONOMIE", Type = EPoiPicto.Economie };



        /// <summary>
        /// Every category starts Pressed.
        /// </summary>
        public void Initialize()
        {
            // Works through the properties rather than the fields, so it acts on whichever buttons
            // are assigned at the moment of the call.
            EquBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
            MobBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
            LogBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
            EcoBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
        }



        #endregion
    }
}
