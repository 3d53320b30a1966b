/*
 * Turns the HTML held in Text into a styled FlowDocument on demand: Open converts it to XAML,
 * parses it with XamlReader, applies a fixed font size and family, and keeps the document's plain
 * text in TextTagLess.
 */
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Veldedor.Core.Helpers;
using Veldedor.Core.Model;

namespace Veldedor.ViewModel.UiElements
{
    public class InfoAnruOinViewModel : BaseViewModel
    {
        private string _text;
        private FlowDocument _document;
        private EMode _mode;
        private string _textTagLess;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public FlowDocument Document 
        {
            get { return _document; }
            set
            {
                _document = value;
                OnPropertyChanged("Document");
            }
        }

        public EMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                OnPropertyChanged("Mode");
            }
        }

        public string TextTagLess
        {
            get { return _textTagLess; }
            set
            {
                _textTagLess = value;
                OnPropertyChanged("TextTagLess");
            }
        }

        public void Open()
        {
            // Null or empty Text leaves Document and TextTagLess as they were after any earlier
            // call.
            if (string.IsNullOrEmpty(Text)) return;

            // The converted markup is parsed from a stream that the using block disposes once the
            // document is loaded. If Load throws, Document is not reassigned.
            using (var s = StringToStream.GenerateStreamFromString(HtmlToXamlConverter.ConvertHtmlToXaml(Text,true)))
            {
                Document = (FlowDocument)XamlReader.Load(s);
                Document.FontSize = 13;
                Document.FontFamily = new FontFamily("/Veldedor.Core;Component/Font/#DINPro");
                TextTagLess = Document.GetText();
            }
        }     
    }
}
