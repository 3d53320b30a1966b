/*
 * Holds an HTML text and turns it into a styled FlowDocument for display, plus a plain-text copy
 * of it. Open converts Text from HTML to XAML, loads it with XamlReader, applies font size 13 and
 * the DINPro font, then fills TextTagLess from the document. When Text is null or empty, Document
 * and TextTagLess keep their previous values.
 */
using RallaTro.Core.Helpers;
using RallaTro.Core.Model;
using System.IO;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace RallaTro.ViewModel.UiElements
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
            if (!string.IsNullOrEmpty(Text))
            {
                using (Stream str = StringToStream.GenerateStreamFromString(HtmlToXamlConverter.ConvertHtmlToXaml(Text, true)))
                {
                    // The cast requires the converted XAML to have a FlowDocument as its root.
                    Document = (FlowDocument)XamlReader.Load(str);
                    Document.FontSize = 13f;
                    Document.FontFamily = new FontFamily("/RallaTro.Core;Component/Font/#DINPro");

                    TextTagLess = Document.GetText();
                }
            }
        }
    }
}
