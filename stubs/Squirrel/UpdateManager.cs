// Stand-in for Squirrel.Windows' UpdateManager (not served on NuGet), written from Norbezo's calls only.
// The feed (a local folder or an http URL) lists its packages `<id>-<version>-full.nupkg` in a RELEASES
// file; installed versions are the `app-<version>` folders under the application's root directory.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;
using NuGet;

namespace Squirrel
{
    public enum UpdaterIntention { Update }

    [Flags]
    public enum ShortcutLocation { StartMenu = 1, Desktop = 2, AppRoot = 4 }

    public class ReleaseEntry
    {
        public string Filename { get; set; }
        public SemanticVersion Version { get; set; }
    }

    public class UpdateInfo
    {
        public SemanticVersion CurrentlyInstalledVersion { get; set; }
        public List<ReleaseEntry> ReleasesToApply { get; set; }
    }

    public sealed class UpdateManager : IDisposable
    {
        private static readonly Regex PackageName = new Regex(@"-(\d+(\.\d+)*(-[0-9A-Za-z.]+)?)-full\.nupkg$");
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();
        private readonly string _urlOrPath;
        private readonly string _applicationName;

        public UpdateManager(string urlOrPath, string applicationName, string rootDirectory)
        {
            _urlOrPath = urlOrPath.TrimEnd('/', '\\');
            _applicationName = applicationName;
            RootAppDirectory = Path.Combine(rootDirectory ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), applicationName);
        }

        public string RootAppDirectory { get; }

        private bool IsWeb => _urlOrPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || _urlOrPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        private async Task<Stream> OpenFeedFile(string name)
        {
            if (!IsWeb)
                return File.OpenRead(Path.Combine(_urlOrPath, name));
            var response = await Http.GetAsync(_urlOrPath + "/" + name);
            return await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync();
        }

        public async Task<UpdateInfo> CheckForUpdate(UpdaterIntention intention = UpdaterIntention.Update)
        {
            string releases;
            using (var reader = new StreamReader(await OpenFeedFile("RELEASES")))
                releases = await reader.ReadToEndAsync();

            var current = Directory.Exists(RootAppDirectory)
                ? Directory.GetDirectories(RootAppDirectory, "app-*")
                    .Select(d => SemanticVersion.TryParse(Path.GetFileName(d).Substring(4), out var v) ? v : null)
                    .Where(v => v != null).Max()
                : null;

            // A line of RELEASES is "SHA1 file size"; the file names carry the versions.
            var entries = releases.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(name => PackageName.IsMatch(name))
                .Select(name => new ReleaseEntry { Filename = name, Version = SemanticVersion.Parse(PackageName.Match(name).Groups[1].Value) })
                .Where(e => current == null || e.Version > current)
                .OrderBy(e => e.Version).ToList();

            return new UpdateInfo { CurrentlyInstalledVersion = current, ReleasesToApply = entries };
        }

        /// <summary>Installs the newest release of the feed into app-&lt;version&gt;; null when there is none.</summary>
        public async Task<ReleaseEntry> UpdateApp(Action<int> progress = null)
        {
            progress = progress ?? (_ => { });
            var release = (await CheckForUpdate()).ReleasesToApply.LastOrDefault();
            if (release == null)
                return null;

            var packages = Directory.CreateDirectory(Path.Combine(RootAppDirectory, "packages")).FullName;
            var package = Path.Combine(packages, release.Filename);
            // The SHA1 and size listed in RELEASES are never checked, unlike Squirrel, which
            // rejects a download that does not match them.
            using (var source = await OpenFeedFile(release.Filename))
            using (var target = File.Create(package))
                await source.CopyToAsync(target);
            progress(50);

            // The application's files are under lib/<framework>/ in the package.
            var appDir = Path.Combine(RootAppDirectory, "app-" + release.Version);
            // Only the lib files are unpacked and no application hook is run, unlike Squirrel,
            // which runs the new version's update hook.
            using (var zip = ZipFile.OpenRead(package))
            {
                var files = zip.Entries.Where(e => e.FullName.StartsWith("lib/") && e.Name.Length > 0).ToList();
                for (var i = 0; i < files.Count; i++)
                {
                    var path = Path.Combine(appDir, string.Join("/", files[i].FullName.Split('/').Skip(2)));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    files[i].ExtractToFile(path, true);
                    progress(50 + 50 * (i + 1) / files.Count);
                }
            }
            Directory.CreateDirectory(appDir);
            progress(100);
            return release;
        }

        public void RemoveUninstallerRegistryEntry()
        {
            if (OperatingSystem.IsWindows())
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + _applicationName, false);
        }

        public Task FullUninstall()
        {
            // Only the folder is deleted: no uninstall hook runs and no shortcut is removed,
            // unlike Squirrel.
            if (Directory.Exists(RootAppDirectory))
                Directory.Delete(RootAppDirectory, true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Holds and releases no update lock, unlike Squirrel's manager.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
