/*
 * Holds the text shown on an info screen: HTML in Info, a subtitle and an image URI. Each setter
 * raises PropertyChanged. GetDocument builds a styled FlowDocument from the current Info, so Info
 * must be set first.
 */
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using Veldedor.Core.Helpers;

namespace Veldedor.ViewModel
{
    public class InfoScreenViewModel : BaseViewModel
    {
        private string _info;
        /// <summary>
        /// Starts with a fixed subtitle text that the setter can replace.
        /// </summary>
        private string _subtitle = "LOGEMENTS ET LOCAUX COMMERCIAUX";
        private string _uriSource;

        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
                OnPropertyChanged("Info");
            }
        }

        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        public string UriSource
        {
            get
            {
                return _uriSource;
            }
            set
            {
                _uriSource = value;
                OnPropertyChanged("UriSource");
            }
        }

        /// <summary>
        /// Builds a new FlowDocument on each call, so edits to Info show up only on the next call.
        /// </summary>
        public FlowDocument GetDocument()
        {
            FlowDocument doc;
            // Info passes through ConvertHtmlToXaml into a string, then into a stream for
            // XamlReader.
            using (Stream s = Core.Helpers.StringToStream.GenerateStreamFromString(HtmlToXamlConverter.ConvertHtmlToXaml(Info,true)))
            {
                // The cast throws if the parsed XAML root is not a FlowDocument.
                doc = (FlowDocument)XamlReader.Load(s);
                doc.FontSize = 14;
                // Loads the DINPro font from the Veldedor.Core assembly by pack path.
                doc.FontFamily = new System.Windows.Media.FontFamily("/Veldedor.Core;Component/Font/#DINPro");
                s.Close();
            }
            return doc;
        }
    }
}
