/*
 * Checks a Squirrel update feed for a package, applies any pending release, and then rewrites .lnk
 * shortcuts that point at the newly installed executable. The class can also uninstall a package
 * and detect existing installs under Program Files (x86). CheckUpdate, AutoUpdateDeclinationApp
 * and UninstallPackage each build the feed URL the same way, from the shared static UpdateServer
 * or a given base joined to packageId. AutoUpdateDeclinationApp first calls CheckUpdate and stops
 * when nothing is pending; otherwise it runs UpdateApp, then CreateAppDataShortCut, which calls
 * CreateShortCut for each shortcut it makes. Failures are logged through NLog and rethrown to the
 * caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Configuration;
using NLog;
using NuGet;
using Squirrel;
using Squirrel.Shell;


namespace Norbezo.Utils
{
    public class AutoUpdaterUtils
    {
        /// <summary>
        /// Read from app settings when the class is first used. If the UpdateURL key is missing it
        /// is null, and string concatenation treats it as empty, so the feed URL becomes packageId
        /// alone. The value is joined with no separator: a setting "base/" and packageId "App" give
        /// "base/App".
        /// </summary>
        public static string UpdateServer = ConfigurationManager.AppSettings["UpdateURL"];

        /// <summary>
        /// Same as AutoUpdateDeclinationApp with the local package name equal to packageId.
        /// </summary>
        public static async Task AutoUpdate(
            string packageId,
            string rootDirectory = null,
            string updateUrl = null,
            Action<int> progressAction = null,
            Action completedAction = null,
            ShortcutLocation additionnalShortcut = ShortcutLocation.AppRoot)
        {
            // packageId is passed twice: once as the feed name and once as the local package name
            // that UpdateManager and the shortcut code use.
            await AutoUpdateDeclinationApp(packageId, packageId, rootDirectory, updateUrl, progressAction, completedAction, additionnalShortcut);
        }

        /// <summary>
        /// packageId only chooses the feed URL. localPackage is the name given to UpdateManager,
        /// used in trace output and passed to CreateAppDataShortCut, where it also selects the .exe
        /// to link.
        /// </summary>
        public static async Task AutoUpdateDeclinationApp(
            string packageId,
            string localPackage,
            string rootDirectory = null,
            string updateUrl = null,
            Action<int> progressAction = null,
            Action completedAction = null,
            ShortcutLocation additionnalShortcut = ShortcutLocation.AppRoot)
        {


            // The check looks at the installed localPackage, as the update below does.
            var hasUpdate = await CheckUpdate(packageId, rootDirectory, updateUrl, localPackage);
            Console.WriteLine("hasUpdate");
            Console.WriteLine(hasUpdate);
            // When nothing is pending it returns before building the URL or creating an
            // UpdateManager, and completedAction is not invoked.
            if (!hasUpdate)
            {
                Console.WriteLine("Pas de mise a jour");
                return;
            }

            LogManager.GetCurrentClassLogger().Info("updateserver " + UpdateServer);
            // Same rule as in CheckUpdate. An empty updateUrl gives UpdateServer + packageId. With
            // packageId "App", a base "x/" gives "x/App", and a base "x" also gives "x/App"
            // because a slash is added.
            if (string.IsNullOrEmpty(updateUrl))
                updateUrl = UpdateServer + packageId;
            else if (updateUrl.EndsWith("/"))
                updateUrl = updateUrl + packageId;
            else
                updateUrl = updateUrl + "/" + packageId;
            
            // A no-op default lets the progress callback be called without null checks.
            progressAction = progressAction ?? delegate (int _) { };
            try
            {
                // The manager stays open until the shortcuts have been made, because
                // CreateAppDataShortCut reads its RootAppDirectory inside this block.
                using (var updateMgr = new UpdateManager(updateUrl, localPackage, rootDirectory))
                {
                    Console.WriteLine(rootDirectory);
                    try
                    {
                        var txtSystemMessages = new StringBuilder();
                        txtSystemMessages.AppendLine("Downloading updates.");
                        // Each progress value is traced with localPackage and forwarded to
                        // progressAction. The result is checked against null below to choose
                        // between the no-update branch and the installed branch.
                        var releases = await updateMgr.UpdateApp((int progess) =>
                        {
                            Trace.WriteLine(string.Format("{0} - Download progress: {1}", localPackage, progess));
                            progressAction(progess);
                        });
                        Console.WriteLine("fin releases?");

                        // completedAction runs on both branches, so callers get it whether or not
                        // a release was applied.
                        if (releases == null)
                        {
                            Console.WriteLine("releases== null");
                            txtSystemMessages.AppendLine("No updates were found.");
                            completedAction?.Invoke();
                        }
                        else
                        {
                            Console.WriteLine("releases différent null");
                            txtSystemMessages.AppendLine(string.Format("Version {0} was installed.", releases.Version));
                            txtSystemMessages.AppendLine("Update completed...");

                            // Shortcuts are created after a 300 ms pause, once UpdateApp has
                            // returned.
                            await Task.Delay(300).ContinueWith((Task task) =>
                            {
                                CreateAppDataShortCut(updateMgr.RootAppDirectory, releases.Version, localPackage,
                                    additionnalShortcut);
                            });

                            completedAction?.Invoke();
                            // The collected messages are logged as one Info entry only on this
                            // branch, after completedAction has returned.
                            LogManager.GetCurrentClassLogger().Info(txtSystemMessages);
                        }
                    }
                    catch (UnauthorizedAccessException exception)
                    {
                        Console.WriteLine($"exception 1: {exception}");
                        LogManager.GetCurrentClassLogger().Error(exception.Message);
                        // Access errors are rethrown; the outer catch logs them and rethrows to the caller.
                        throw;
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine($"exception 2: {exception}");
                        LogManager.GetCurrentClassLogger().Error(exception.Message);
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine($"exception 3: {exception}");
                LogManager.GetCurrentClassLogger().Error(exception.Message);
                throw;
            }
            // Reached only when the update finished without an exception.
            Console.WriteLine("fin");
        }

        /// <summary>
        /// The version is formatted into the folder name, so version 1.2.3 gives "app-1.2.3" under
        /// rootAppDirectory.
        /// </summary>
        public static void CreateAppDataShortCut(
            string rootAppDirectory,
            SemanticVersion version,
            string packageId,
            ShortcutLocation additionnalShortcut = ShortcutLocation.AppRoot)
        {
            Console.WriteLine("rootAppDirectory + version");
            // Squirrel installs each version under "app-<version>" inside the root directory.
            Console.WriteLine(Path.Combine(rootAppDirectory, "app-" + version));
            Console.WriteLine(packageId);

            // Picks the first .exe in that version folder whose name contains packageId. If none
            // exists, exe is null and the shortcuts get a null target.
            var exe = Directory.GetFiles(Path.Combine(rootAppDirectory, "app-" + version))
                    .FirstOrDefault(f => Path.GetExtension(f) == ".exe" && Path.GetFileName(f).Contains(packageId));

            Console.WriteLine("exe");
            Console.WriteLine(exe);
            // The root shortcut <rootAppDirectory>\<packageId>.lnk is made whatever
            // additionnalShortcut holds. The default AppRoot adds no further shortcut, because
            // only Desktop and StartMenu are checked.
            CreateShortCut(
                Path.Combine(rootAppDirectory, packageId + ".lnk"),
                exe);

            // HasFlag means a combined value such as Desktop | StartMenu creates both extra
            // shortcuts.
            if (additionnalShortcut.HasFlag(ShortcutLocation.Desktop))
            {
                CreateShortCut(
                    new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)) + "\\" + packageId + ".lnk",
                    exe);
            }

            // The Start Menu shortcut is made only if the Bellabex subfolder already exists; it is
            // never created here.
            if (additionnalShortcut.HasFlag(ShortcutLocation.StartMenu) &&
                (new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Bellabex\\").Exists))
            {
                CreateShortCut(
                    new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu)) + "\\Bellabex\\" + packageId + ".lnk",
                    exe);
            }

        }

        /// <summary>
        /// The icon is taken from index 0 of the target exe itself, and the working directory is
        /// the folder that holds that exe.
        /// </summary>
        public static void CreateShortCut(string file, string exePath)
        {
            // Any existing shortcut is deleted even when ShellLink cannot open it, so Save always
            // writes a new file.
            if (File.Exists(file))
            {
                try
                {
                    var oldShortCut = new ShellLink();
                    oldShortCut.Open(file);
                    File.Delete(file);
                }
                catch (Exception)
                {
                    File.Delete(file);
                }
            }

            ShellLink shortcut = new ShellLink
            {
                Target = exePath,
                IconPath = exePath,
                IconIndex = 0,
                WorkingDirectory = Path.GetDirectoryName(exePath)
            };
            shortcut.Save(file);
        }

        /// <summary>
        /// A null localPackage falls back to packageId, so a plain check inspects the install of
        /// the same name as the feed.
        /// </summary>
        public static async Task<bool> CheckUpdate(string packageId, string rootDirectory = null, string updateUrl = null, string localPackage = null)
        {
            if (string.IsNullOrEmpty(updateUrl))
                updateUrl = UpdateServer + packageId;
            else if (updateUrl.EndsWith("/"))
                updateUrl = updateUrl + packageId;
            else
                updateUrl = updateUrl + "/" + packageId;

            Console.WriteLine("updateUrl");
            Console.WriteLine(updateUrl);
            using (var updateMgr = new UpdateManager(updateUrl, localPackage ?? packageId, rootDirectory))
            {
                // Returns true only when at least one release is pending; a failed check throws to
                // the caller.
                var updateInfo = await updateMgr.CheckForUpdate(intention: UpdaterIntention.Update);
                Console.WriteLine("checkUpdates");
                Console.WriteLine(updateInfo.CurrentlyInstalledVersion);
                Console.WriteLine(updateInfo.ReleasesToApply.Count);

                // The decision rests only on the count of releases to apply, not on comparing
                // CurrentlyInstalledVersion.
                return updateInfo.ReleasesToApply.Count > 0;
            }
        }

        /// <summary>
        /// packageId serves both as the feed name and as the local package name, and no progress or
        /// completion callbacks are offered.
        /// </summary>
        public static async System.Threading.Tasks.Task UninstallPackage(string packageId, string rootDirectory = null, string updateUrl = null)
        {
            if (string.IsNullOrEmpty(updateUrl))
                updateUrl = UpdateServer + packageId;
            else if (updateUrl.EndsWith("/"))
                updateUrl = updateUrl + packageId;
            else
                updateUrl = updateUrl + "/" + packageId;

            using (var updateMgr = new UpdateManager(updateUrl, packageId, rootDirectory))
            {
                try
                {
                    // The registry entry is removed before the files, so the app leaves the
                    // installed-programs list even if FullUninstall then fails.
                    updateMgr.RemoveUninstallerRegistryEntry();
                    await updateMgr.FullUninstall();
                }
                catch (Exception exception)
                {
                    LogManager.GetCurrentClassLogger().Error(exception.Message);
                    throw;
                }
            }
        }

        public static bool IsInstalledWithSquirrel(string packageId, out string rootDirectory)
        {
            // Looks under Program Files (x86)\Bellabex\<packageId>. A "packages" subfolder and an
            // "app-" subfolder must both exist.
            var rootAppData = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)) + "\\Bellabex\\" + packageId;
            bool isASquirrelInstall = false;
            if (!Directory.Exists(rootAppData))
            {
                rootDirectory = null;
                return false;
            }
            // The match is a substring test on the full path that GetDirectories returns, not an
            // exact folder-name comparison.
            foreach (var directory in Directory.GetDirectories(rootAppData))
            {
                if (directory.Contains("packages"))
                {
                    isASquirrelInstall = true;
                    break;
                }
            }
            // isASquirrelInstall is checked inside this loop, so without a packages folder this
            // method never returns true even if app- folders exist.
            foreach (var directory in Directory.GetDirectories(rootAppData))
            {
                if (directory.Contains("app-") && isASquirrelInstall)
                {
                    // Cuts packageId off the end of the path, leaving the Bellabex folder with a
                    // trailing backslash.
                    rootDirectory = rootAppData.Substring(0, rootAppData.Length - packageId.Length);
                    return true;
                }
            }

            // Reached when a packages folder exists but no app- folder does. rootDirectory is null
            // on every false return.
            rootDirectory = null;

            return false;
        }

        /// <summary>
        /// Same location and packages test as IsInstalledWithSquirrel, and rootDirectory is
        /// computed the same way. Only the place searched for app- folders differs.
        /// </summary>
        public static bool IsDeclinationInstalledWithSquirrel(string packageId, out string rootDirectory)
        {
            var rootAppData = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)) + "\\Bellabex\\" + packageId;
            bool isASquirrelInstall = false;
            if (!Directory.Exists(rootAppData))
            {
                rootDirectory = null;
                return false;
            }
            foreach (var directory in Directory.GetDirectories(rootAppData))
            {
                if (directory.Contains("packages"))
                {
                    isASquirrelInstall = true;
                    break;
                }
            }
            // Unlike IsInstalledWithSquirrel, the "app-" folder is looked for one level up, beside
            // the package folder.
            foreach (var directory in Directory.GetDirectories(rootAppData + "\\.."))
            {
                if (directory.Contains("app-") && isASquirrelInstall)
                {
                    rootDirectory = rootAppData.Substring(0, rootAppData.Length - packageId.Length);
                    return true;
                }
            }

            rootDirectory = null;

            return false;
        }
    }
}
