using Microsoft.Practices.Prism.PubSubEvents;
using System;
using Veldedor.ViewModel.UiElements.Selector;

namespace Veldedor.Model.Event
{
    #region SelectionEvent

    /// <summary>
    /// Event for selection change on the map.
    /// </summary>
    public class SelectionEvent : PubSubEvent<SelectionEventArgs>
    {
    }

    /// <summary>
    /// SelectionEvent EventArgs
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Sender object
        /// </summary>
        public SelectorItemViewModel Sender { get; set; }

        /// <summary>
        /// The new selection index.
        /// </summary>
        public int SelectionIndex { get; set; }

        /// <summary>
        /// True if incrementation. False if decrementation
        /// </summary>
        public bool Positif { get; set; }

        /// <summary>
        /// Offset : number of steps to apply incrementation
        /// or decrementation.
        /// </summary>
        public int Offset { get; set; }

        #endregion Properties
    }

    #endregion SelectionEvent
}
