using Microsoft.Practices.Prism.PubSubEvents;
using System;
using Veldedor.ViewModel;

namespace Veldedor.Model.Event
{
	/// <summary>
	/// Event for refreshing the state of the project area : untouched, filtered or sheet is open.
	/// </summary>
	public class ProjectAreaEvent : PubSubEvent<ProjectAreaEventArgs> { }

	/// <summary>
	/// ProjectAreaEvent EventArgs
	/// </summary>
	public class ProjectAreaEventArgs : EventArgs
	{
		/// <summary>
		/// Clicked ProjectAreaViewModel
		/// </summary>
		public ProjectAreaViewModel Sender { get; set; }
	}
}
