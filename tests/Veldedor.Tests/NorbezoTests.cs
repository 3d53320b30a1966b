/*
 * Exercises the Norbezo.Utils helpers: path-kind checks, connectivity checks, Unix time, PDF page
 * rendering, RestSharp execution wrappers, and Squirrel-based installing and shortcuts. Tests that
 * need HTTP start their own host through TestServices and dispose it. For a failing endpoint they
 * use a FreePort port that nothing listens on. Each setting is written to
 * ConfigurationManager.AppSettings just before the call that reads it; the assembly runs tests one
 * at a time. Files go to fresh temp folders from NewFolder, so runs never share state.
 */
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Norbezo.Utils;
using RestSharp;
using Squirrel.Shell;
using Xunit;

namespace Veldedor.Tests
{
    public class NorbezoTests
    {
        /// <summary>
        /// Deserialisation target; the assertions expect Value to hold the posted value parameter.
        /// </summary>
        public class Echo { public string Value { get; set; } }

        private static string NewFolder()
        {
            // The N format gives 32 hex digits with no dashes, so each call yields a new empty
            // folder; the folders are not removed afterwards.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "norbezo-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static RestRequest EchoRequest()
        {
            // Posts to the test resource, the same one that TestServices.Answering warms up and
            // FileExistOnUrl probes.
            var request = new RestRequest("test", Method.POST);
            request.AddParameter("value", "Bellabex");
            return request;
        }

        [Fact]
        public void PathCheck_SortsPathsByKind()
        {
            // Scan.PDF shows that extension matching ignores case; IsImage also accepts a bare
            // extension.
            Assert.True(PathCheck.IsPdf("Scan.PDF") && PathCheck.IsDoc("a.docx") && PathCheck.IsImage(".png") && PathCheck.IsExcel("a.xlsx")
                && PathCheck.IsVideo("a.mp4") && PathCheck.IsNote("a.txt") && PathCheck.IsObj("a.obj") && PathCheck.IsWeb("") && PathCheck.IsThreeD(""));
            // A fresh Guid in the folder name makes sure that path does not exist.
            Assert.False(PathCheck.IsPdf("a.txt") || PathCheck.IsWeb("a.pdf") || PathCheck.IsFolder(Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid())));
            Assert.True(PathCheck.IsFolder(Path.GetTempPath()));
        }

        [Fact]
        public void CheckInternetConnection_TrueOnlyWhenTheTestResourceEchoes()
        {
            using (var host = TestServices.Start())
            {
                ConfigurationManager.AppSettings["ConnectionTestUrl"] = host.BaseUrl;
                Assert.True(Common.CheckInternetConnection(5));
            }
            // FreePort releases its listener at once, so a connection to that port is refused and
            // the check must return false.
            ConfigurationManager.AppSettings["ConnectionTestUrl"] = "http://127.0.0.1:" + TestServices.FreePort() + "/";
            Assert.False(Common.CheckInternetConnection(5));
        }

        [Fact]
        public void CheckForInternetConnectionByPing_PingsTheHostOfTheSetting()
        {
            // Loopback answers ping without any outside network.
            ConfigurationManager.AppSettings["PingHost"] = "127.0.0.1";
            Assert.True(Common.CheckForInternetConnectionByPing());
        }

        [Fact]
        public void FileExistOnUrl_TellsAnExistingFromAMissingResource()
        {
            using (var host = TestServices.Start())
            {
                Assert.True(Common.FileExistOnUrl(host.BaseUrl + "test"));
                Assert.False(Common.FileExistOnUrl(host.BaseUrl + "missing"));
            }
        }

        [Fact]
        public void UnixTime_CountsSecondsFromTheEpoch()
        {
            // One day after the epoch is 24 × 3600 = 86400 seconds, returned as a TimeSpan.
            Assert.Equal(86400, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToUnixTime().TotalSeconds);
            // Allows five seconds of drift, with the upper bound taken after the call.
            Assert.InRange(Common.UnixTimeNow(), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        [Fact]
        public void GenerateImageFromPdf_WritesOneJpegPerPageAndClearsOldImages()
        {
            var folder = NewFolder();
            // This leftover image must be removed, because the final assertion allows only the two
            // new pages.
            File.WriteAllText(Path.Combine(folder, "pdf009.jpg"), "old");
            // A minimal PDF: a catalog, a page tree with two kids, and two 200 × 200 pages.
            var objects = new[] { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] >>", "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] >>" };
            var pdf = new StringBuilder("%PDF-1.4\n");
            // Each offset is captured before its object is appended; the text is ASCII, so
            // character counts equal the byte offsets the xref needs.
            var offsets = objects.Select((o, i) => { var at = pdf.Length; pdf.Append($"{i + 1} 0 obj\n{o}\nendobj\n"); return at; }).ToList();
            var xref = pdf.Length;
            // 0 5 covers free object 0 plus objects 1–4. Each entry is a 10-digit offset,
            // generation and n, and the trailing space-newline keeps every entry 20 bytes.
            // startxref points back at the xref.
            pdf.Append($"xref\n0 5\n0000000000 65535 f \n{string.Concat(offsets.Select(o => $"{o:D10} 00000 n \n"))}trailer\n<< /Size 5 /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            // Written to a separate folder, so the PDF itself is not counted among the output
            // files.
            var pdfFile = Path.Combine(NewFolder(), "two.pdf");
            File.WriteAllText(pdfFile, pdf.ToString());

            PDFs.GenerateImageFromPdf(pdfFile, folder + Path.DirectorySeparatorChar);

            // Pages are numbered from 001, zero-padded to three digits.
            Assert.Equal(new[] { "pdf001.jpg", "pdf002.jpg" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
        }

        [Fact]
        public async Task RestRequestUtils_ReturnsTheAnswerAndEndsOnTransportErrors()
        {
            using (var host = TestServices.Start())
            {
                Assert.Equal("Bellabex", RestRequestUtils.Execute<Echo>(new RestClient(host.BaseUrl), EchoRequest()).Value);
                Assert.Equal("Bellabex", (await RestRequestUtils.ExecuteAsync<Echo>(new RestClient(host.BaseUrl), EchoRequest())).Value);
            }
            var closed = new RestClient("http://127.0.0.1:" + TestServices.FreePort() + "/");
            Assert.Throws<ApplicationException>(() => RestRequestUtils.Execute<Echo>(closed, EchoRequest()));
            // WaitAsync bounds the wait at 20 seconds, so a hang fails the test instead of
            // blocking it.
            await Assert.ThrowsAsync<ApplicationException>(() => RestRequestUtils.ExecuteAsync<Echo>(closed, EchoRequest()).WaitAsync(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public async Task AutoUpdaterUtils_InstallsFromTheFeedAndUninstalls()
        {
            var feed = NewFolder();
            var root = NewFolder();
            // The feed holds a Kiosk folder with a full nupkg containing lib/net45/Kiosk.exe, plus
            // a RELEASES file listing it.
            var packageFolder = Directory.CreateDirectory(Path.Combine(feed, "Kiosk")).FullName;
            using (var zip = ZipFile.Open(Path.Combine(packageFolder, "Kiosk-1.2.0-full.nupkg"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("lib/net45/Kiosk.exe").Open()))
                writer.Write("exe");
            File.WriteAllText(Path.Combine(packageFolder, "RELEASES"), "0000000000000000000000000000000000000000 Kiosk-1.2.0-full.nupkg 100\n");

            // Nothing is installed under root yet, so an update is reported.
            Assert.True(await AutoUpdaterUtils.CheckUpdate("Kiosk", root, feed));
            await AutoUpdaterUtils.AutoUpdate("Kiosk", root, feed);

            var appRoot = Path.Combine(root, "Kiosk");
            // The install goes to root/Kiosk/app-1.2.0, with the shortcut in the app root.
            Assert.True(File.Exists(Path.Combine(appRoot, "app-1.2.0", "Kiosk.exe")));
            Assert.True(File.Exists(Path.Combine(appRoot, "Kiosk.lnk")));
            Assert.False(await AutoUpdaterUtils.CheckUpdate("Kiosk", root, feed));

            // A declination older than the package is updated, whatever version the package's own install has.
            Directory.CreateDirectory(Path.Combine(root, "KioskCity", "app-1.0.0"));
            // The pre-created app-1.0.0 folder makes KioskCity look installed at an older version.
            await AutoUpdaterUtils.AutoUpdateDeclinationApp("Kiosk", "KioskCity", root, feed);
            Assert.True(File.Exists(Path.Combine(root, "KioskCity", "app-1.2.0", "Kiosk.exe")));

            await AutoUpdaterUtils.UninstallPackage("Kiosk", root, feed);
            // Uninstalling removes the whole app root, not just the version folder.
            Assert.False(Directory.Exists(appRoot));
        }

        [Fact]
        public void CreateShortCut_ReplacesTheFileWithALinkToTheProgram()
        {
            var folder = NewFolder();
            var exe = Path.Combine(folder, "Kiosk.exe");
            var file = Path.Combine(folder, "Kiosk.lnk");
            // A non-shortcut file already sits at the path, so CreateShortCut must replace it.
            File.WriteAllText(file, "not a shortcut");

            AutoUpdaterUtils.CreateShortCut(file, exe);

            var link = new ShellLink();
            link.Open(file);
            // Both the target and the icon are the exe, the working directory is its folder, and
            // the icon index is 0.
            Assert.Equal((exe, folder, exe, 0), (link.Target, link.WorkingDirectory, link.IconPath, link.IconIndex));
        }
    }
}
