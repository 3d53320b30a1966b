using Microsoft.Practices.Prism.PubSubEvents;
using System;
using Veldedor.ViewModel;

namespace Veldedor.Model.Event
{
    /// <summary>
    /// Event for opening or closing the reader view
    /// </summary>
    public class ProjectSheetEvent : PubSubEvent<ProjectSheetEventArgs>
    {
    }

    /// <summary>
    /// ProjectSheetEvent EventArgs
    /// </summary>
    public class ProjectSheetEventArgs : EventArgs
    {
        /// <summary>
        /// Sender object
        /// </summary>
        public ProjectSheetViewModel Sender { get; set; }

        /// <summary>
        /// true = open sheet. false = close sheet
        /// </summary>
        public bool Opening { get; set; }
    }
}
