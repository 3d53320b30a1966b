using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Veldedor.View.UiElements
{
	/// <summary>
	/// Logique d'interaction pour Pulse.xaml
	/// </summary>
	public partial class Pulse : UserControl
	{
		/// <summary>
		/// The control only loads its XAML and has no logic of its own.
		/// </summary>
		public Pulse()
		{
			InitializeComponent();
		}

	}
}
