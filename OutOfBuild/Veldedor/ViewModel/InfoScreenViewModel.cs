/*
 * View model for an info screen: holds HTML text, a subtitle and a source URI, and builds a styled
 * FlowDocument from the HTML. GetDocument converts Info to XAML, streams it into XamlReader, then
 * applies font size and family; the setters only store and notify.
 */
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
        private string _uriSource;

        public string Info
        {
            get { return _info; }
            set
            {
                _info = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Default subtitle shown until a caller replaces it.
        /// </summary>
        private string _subtitle = "LOGEMENTS ET LOCAUX COMMERCIAUX";

        public string Subtitle
        {
            get { return _subtitle; }
            set
            {
                _subtitle = value;
                OnPropertyChanged();
            }
        }

        public string UriSource
        {
            get { return _uriSource; }
            set
            {
                _uriSource = value;
                OnPropertyChanged();
            }
        }

        public FlowDocument GetDocument()
        {
            FlowDocument doc;
            using (var stream = StringToStream.GenerateStreamFromString(HtmlToXamlConverter.ConvertHtmlToXaml(Info, true)))
            {
                // The cast throws if the root of the converted markup is not a FlowDocument.
                doc = (FlowDocument) XamlReader.Load(stream);
                doc.FontSize = 14;
                doc.FontFamily = new FontFamily("/Veldedor.Core;Component/Font/#DINPro");
                stream.Close();
            }
            return doc;
        }
    }
}
