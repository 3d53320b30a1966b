/*
 * A list entry button that forwards touches through TouchEvent without changing its own
 * ButtonState.
 */
using System;
using Veldedor.Core.Model;

namespace Veldedor.ViewModel.UiElements.Button
{
    public class PoiListBtnViewModel : BaseButtonViewModel
    {
        private string _title;

        public event EventHandler TouchEvent;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private EPoiPicto _type;
        public EPoiPicto Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// When this is true, the next OnTouch raises nothing and clears the flag, so exactly one
        /// touch is swallowed and later touches pass through again.
        /// </summary>
        public bool IsManipulated { get; set; }

        protected override void OnTouch()
        {
            if (IsManipulated == false)
            {
                if (TouchEvent != null)
                    TouchEvent(this, new EventArgs());   
            }
            IsManipulated = false;
        }
    }
}
