using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Veldedor.View.UiElements
{
	/// <summary>
	/// Logique d'interaction pour OinArea.xaml
	/// </summary>
	public partial class OinArea : UserControl
	{

		/// <summary>
		/// The control only loads its XAML and has no logic of its own.
		/// </summary>
		public OinArea()
		{

			InitializeComponent();

		}
	}
}
