// Example of Norbezo: sorts the given file by kind and, for a PDF, renders its pages to JPEG files (needs `gs`).
// dotnet run --project examples/NorbezoExample -- <file> [<output folder>]
using System;
using System.IO;
using Norbezo.Utils;

var file = args[0];
var output = Path.GetFullPath(args.Length > 1 ? args[1] : "pdf-pages") + Path.DirectorySeparatorChar;
Console.WriteLine($"{file}: pdf={PathCheck.IsPdf(file)} image={PathCheck.IsImage(file)} video={PathCheck.IsVideo(file)} folder={PathCheck.IsFolder(file)}");
if (PathCheck.IsPdf(file))
{
    PDFs.GenerateImageFromPdf(file, output);
    foreach (var page in Directory.GetFiles(output, "pdf*.jpg"))
        Console.WriteLine(page);
}
Console.WriteLine("unix time: " + Common.UnixTimeNow());
