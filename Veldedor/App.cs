/*
 * Starts the WPF application through its own entry point, lets only one copy run, and moves from a
 * launcher window to the main shell. OnStartup checks for another running copy, hooks
 * unhandled-exception logging, shows the launcher, sets up the database and then starts the
 * launcher's check. The launcher's view model calls back into OnUpdateEnded to swap in the shell,
 * or into OnClose to quit. The static EventAggregator, Version and MainContainer are shared with
 * the rest of the program, and MainContainer is set only once the shell is shown.
 */
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using NLog;
using Veldedor.View;
using Veldedor.Core.View;
using Veldedor.Core.ViewModel;
using Veldedor.Data.Context;
using Veldedor.Data.Helper;

namespace Veldedor
{
    public class App : Application
    {
        /// <summary>
        /// Base build number; together with 55 it is subtracted from the assembly build to give the
        /// third part of Version.
        /// </summary>
        public static readonly int FirstDay = 5488;

        /// <summary>
        /// Built once from the executing assembly's version as 1.0.(Build - 5543).Revision; for
        /// example, a build of 5600 with revision 12 gives 1.0.57.12.
        /// </summary>
        public static readonly string Version = "1.0." + (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build - (FirstDay + 55)) + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;

        /// <summary>
        /// A single Prism event aggregator, shared through this static field for publish/subscribe
        /// messages across the program.
        /// </summary>
        public static IEventAggregator EventAggregator = new EventAggregator();

        [DllImport("User32.dll")]
        private static extern Boolean SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Canvas inside the shell's Viewbox; it stays null until OnUpdateEnded has shown the
        /// shell, and also when the shell's content is not a Viewbox.
        /// </summary>
        public static FrameworkElement MainContainer;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // With OnMainWindowClose the application ends when whichever window is MainWindow at
            // that moment closes: first the launcher, later the shell.
            Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Runs before the launcher is created so a second copy brings the running one forward
            // and exits instead of opening another window or touching the database.
            if (IsAppAlreadyRunning()) return;
            // Hooked only in the copy that keeps running.
            DispatcherUnhandledException += OnDispatcherUnhandledException;

            // Logs the managed heap size in bytes, read without forcing a collection.
            LogManager.GetCurrentClassLogger().Info(GC.GetTotalMemory(false));

            ScreenLauncher launcher = new ScreenLauncher(Version);
            // The launcher's view model runs OnUpdateEnded to move on to the shell and
            // CloseCommand to quit.
            launcher.ViewModel.OnUpdateEnded = new DelegateCommand(OnUpdateEnded);
            launcher.ViewModel.CloseCommand = new DelegateCommand(OnClose);

            MainWindow = launcher;
            MainWindow.Show();

            try
            {
                // Creates the database through the context only if it does not exist yet; a
                // failure is logged with its message only, and startup still goes on to
                // launcher.Init.
                DataBaseHelper.Initialize(new CreateDatabaseIfNotExists<DatabaseContext>());
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error("Erreur initialisation DB - utilisation des données de test: " + ex.Message);
            }
            // The check reads the database, so it starts once the tables exist.
            launcher.Init();
        }

        private static bool IsAppAlreadyRunning()
        {
            var currentProcess = Process.GetCurrentProcess();
            // Other copies are found by matching the process name, so any process with the same
            // executable name counts.
            var procList = Process.GetProcessesByName(currentProcess.ProcessName).ToList();
            Process otherProcess = null;
            foreach (var process in procList)
            {
                if (process.Id != currentProcess.Id)
                {
                   // Only the first other copy found is brought forward.
                   otherProcess = process;
                   break;
                }
            }
            if (otherProcess != null)
            {
                SetForegroundWindow(otherProcess.MainWindowHandle);
                // Shutdown is queued on the dispatcher, so OnStartup returns at once in this
                // second copy before it exits.
                Current.Shutdown();
                return true;
            }
            return false;
        }

        private void OnClose()
        {
            Current.Shutdown();
        }

        private void OnUpdateEnded()
        {
            // The launcher is hidden rather than closed, since closing it while it is still
            // MainWindow would end the application under OnMainWindowClose; its commands and view
            // model are cleared before the shell replaces it.
            MainWindow.Hide();
            ((ScreenLauncher)MainWindow).ViewModel.CloseCommand = null;
            ((ScreenLauncher)MainWindow).ViewModel.OnUpdateEnded = null;
            ((ScreenLauncher)MainWindow).ViewModel = null;
            MainWindow = null;
            Shell shell = new Shell();
                
            MainWindow = shell;
            MainWindow.Show();
            var content = MainWindow.Content as Viewbox;
            if(content != null)
                MainContainer = content.Child as Canvas;

        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            // Handled is left false, so the exception is logged with its message and then still
            // ends the application as WPF does by default.
            NLog.LogManager.GetCurrentClassLogger().Error(dispatcherUnhandledExceptionEventArgs.Exception.Message, dispatcherUnhandledExceptionEventArgs.Exception);
        }

        /// <summary>
        /// WPF needs its UI thread in a single-threaded apartment; Run blocks until the application
        /// shuts down.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }
    }
}
