using Microsoft.Practices.Prism.PubSubEvents;
using System;
using Veldedor.Core.Model;

namespace Veldedor.Model.Event
{
    /// <summary>
    /// Event for filtering map data by POI type
    /// </summary>
    public class FilterEvent : PubSubEvent<FilterEventArgs>
    {
    }

    /// <summary>
    /// FilterEvent EventArgs
    /// </summary>
    public class FilterEventArgs : EventArgs
    {
        /// <summary>
        /// Does the filter is applied ?
        /// </summary>
        public bool Filter { get; set; }

        /// <summary>
        /// Filter POI type
        /// </summary>
        public EPoiPicto Type { get; set; }

        /// <summary>
        /// Event sender
        /// </summary>
        public object Sender { get; set; }
    }
}
