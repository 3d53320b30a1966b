using Microsoft.Practices.Prism.PubSubEvents;
using System;

namespace Veldedor.Model.Event
{
    /// <summary>
    /// Event for z-index change in UserControl
    /// </summary>
    public class ZIndexEvent : PubSubEvent<ZIndexEventArgs>
    {
    }

    /// <summary>
    /// ZIndexEvent EventArgs
    /// </summary>
    public class ZIndexEventArgs : EventArgs
    {
        /// <summary>
        /// Sender object
        /// </summary>
        public object Sender { get; set; }
    }
}
