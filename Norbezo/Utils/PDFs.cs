/*
 * Renders every page of a PDF as numbered JPEG files through Ghostscript. The output folder is
 * created if missing, or cleared of earlier page images if present, so pages left over from a
 * longer earlier document never mix with the new ones.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using GhostscriptSharp;

namespace Norbezo.Utils
{
    public static class PDFs
    {
        public static void GenerateImageFromPdf(string pdfFile, string folderpath)
        {
            if (!Directory.Exists(folderpath))
            {
                Directory.CreateDirectory(folderpath);
            }
            else
            {
                // The filter matches every file whose name begins with "pdf" (a case-sensitive
                // test), not only earlier Ghostscript output.
                var PdfImages = Directory.GetFiles(folderpath).Where(f => Path.GetFileName(f)
                    .StartsWith("pdf"));
                foreach (var f in PdfImages)
                    File.Delete(f);
            }

            var size = new Settings.GhostscriptPageSize()
            {
                Native = Settings.GhostscriptPageSizes.a4
            };

            var settings = new GhostscriptSettings()
            {
                Device = Settings.GhostscriptDevices.jpeg,
                Page = new Settings.GhostscriptPages { AllPages = true },
                Size = size,
                Resolution = new Size(156, 156)
            };
            
            // When the PDF is missing, the folder is still prepared, but no images are written and
            // no error is raised.
            if (File.Exists(pdfFile))
            {
                // The path is joined with no separator, so folderpath must end with one.
                // Ghostscript replaces %03d with the page number, giving pdf001.jpg, pdf002.jpg
                // and so on.
                GhostscriptWrapper.GenerateOutput(pdfFile, folderpath + @"pdf%03d.jpg", settings);
            }
        }
    }
}
