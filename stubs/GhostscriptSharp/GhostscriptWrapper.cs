// Stand-in for GhostscriptSharp (not served on NuGet): hands the work to the Ghostscript program itself
// (`gs`, Debian package ghostscript; `gswin64c` on Windows). Only what Norbezo's PDFs.cs calls.
using System;
using System.Diagnostics;
using System.Drawing;

namespace GhostscriptSharp
{
    public class GhostscriptSettings
    {
        public Settings.GhostscriptDevices Device { get; set; }
        public Settings.GhostscriptPages Page { get; set; }
        public Settings.GhostscriptPageSize Size { get; set; }
        public Size Resolution { get; set; }
    }

    public static class Settings
    {
        public enum GhostscriptDevices { jpeg }
        public enum GhostscriptPageSizes { a4 }

        public class GhostscriptPageSize
        {
            public GhostscriptPageSizes Native { get; set; }
        }

        public class GhostscriptPages
        {
            public bool AllPages { get; set; }
        }
    }

    public static class GhostscriptWrapper
    {
        /// <summary>Renders inputPath with Ghostscript; a "%d" in outputPath gives one file per page.</summary>
        public static void GenerateOutput(string inputPath, string outputPath, GhostscriptSettings settings)
        {
            // Runs the Ghostscript program found on the PATH as a separate process, whereas
            // GhostscriptSharp calls the Ghostscript library in process. A nonzero exit code here
            // raises an InvalidOperationException carrying the error output.
            var start = new ProcessStartInfo(OperatingSystem.IsWindows() ? "gswin64c" : "gs")
            {
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            foreach (var arg in new[] { "-q", "-dSAFER", "-dBATCH", "-dNOPAUSE",
                "-sDEVICE=" + settings.Device,
                "-r" + settings.Resolution.Width + "x" + settings.Resolution.Height,
                "-sPAPERSIZE=" + settings.Size.Native, "-dFIXEDMEDIA", "-dPDFFitPage",
                settings.Page.AllPages ? "-dFirstPage=1" : "-dLastPage=1",
                "-sOutputFile=" + outputPath, inputPath })
                start.ArgumentList.Add(arg);

            using (var gs = Process.Start(start))
            {
                gs.StandardOutput.ReadToEndAsync();
                var errors = gs.StandardError.ReadToEnd();
                gs.WaitForExit();
                if (gs.ExitCode != 0)
                    throw new InvalidOperationException("Ghostscript exited with " + gs.ExitCode + ": " + errors);
            }
        }
    }
}
