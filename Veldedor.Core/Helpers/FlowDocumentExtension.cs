/*
 * Reads a FlowDocument's whole content as plain text through a TextRange; a null document throws.
 */
using System.Windows.Documents;

namespace Veldedor.Core.Helpers
{
    public static class FlowDocumentExtension
    {
        public static string GetText(this FlowDocument fd)
        {
            TextRange range = new TextRange(fd.ContentStart, fd.ContentEnd);
            return range.Text;
        }
    }
}
