using RallaTro.Core.Properties;
using RallaTro.Core.View;
using RallaTro.Data.Context;
using RallaTro.Data.Helper;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Norbezo.Utils;
using Squirrel;

namespace RallaTro
{
	public partial class App : Application
	{
	    // This will be day of project start, used to calculate a build smaller version number.
        public static readonly int FirstDay = 5488;
        public static readonly string Version = "1.0." + (Assembly.GetExecutingAssembly().GetName().Version.Build - (FirstDay + 55)) + "." + Assembly.GetExecutingAssembly().GetName().Version.Revision;

	    public static IEventAggregator EventAggregator = new EventAggregator();

	    public static FrameworkElement MainContainer;
	    public static string PackageId = "RallaTro";

	    // Win32 DLL import to be used to set the focus back to the window if
		// another instance for this process is launched and terminated (user
		// double clicks application shortcut in windows explorer).  This is
		// necessary otherwise the focus will be left on the terminated instance.
		[DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Shutdown here is only requested, so OnStartup returns at once for the second copy,
            // before the launcher, the update and the database.
            if (IsAppAlreadyRunning()) return;
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            LogManager.GetCurrentClassLogger().Info(GC.GetTotalMemory(false));

            ScreenLauncher launcher = new ScreenLauncher(Version)
            {
               ViewModel =
                {
                    OnUpdateEnded = new DelegateCommand(OnUpdateEnded),
                    CloseCommand = new DelegateCommand(OnClose)
                }
            };

            Current.MainWindow = launcher;

            Current.MainWindow.Show();

            string rootDirectory;
            // Updating is only tried for a Squirrel install; rootDirectory is only meaningful when
            // this returns true.
            if (AutoUpdaterUtils.IsInstalledWithSquirrel(PackageId, out rootDirectory))
            {
                // Queued at Render priority so the launcher window has drawn before the update
                // starts.
                Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    AutoUpdaterUtils.AutoUpdate(PackageId, rootDirectory, null, null, null, ShortcutLocation.AppRoot);
                }));
            }

            // Creates the database only when none exists; an existing one is never dropped or
            // migrated here.
            DataBaseHelper.Initialize(new CreateDatabaseIfNotExists<DatabaseContext>());

            // The check reads the database, so it starts once the tables exist.
            launcher.Init();
        }

        private static bool IsAppAlreadyRunning()
        {
            Process proc = Process.GetCurrentProcess();
            Process[] allProc = Process.GetProcessesByName(proc.ProcessName);
            List<Process> otherCurrentProcesses = allProc.ToList();
            Process otherProcess = null;
            // Only the first other process with the same name is brought forward, and its
            // MainWindowHandle may be zero if it has no window yet.
            foreach (Process process in otherCurrentProcesses)
            {
                // Be careful: process of the current user (if you're impersonating)
                if (process.Id != proc.Id)
                {
                    otherProcess = process;
                    break;
                }
            }

            if (otherProcess != null)
            {
                SetForegroundWindow(otherProcess.MainWindowHandle);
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
            // The launcher's commands and view model are cleared so they keep no reference to App
            // handlers once the Shell replaces it.
            Current.MainWindow.Hide();
            ((ScreenLauncher) Current.MainWindow).ViewModel.CloseCommand = null;
            ((ScreenLauncher) Current.MainWindow).ViewModel.OnUpdateEnded = null;
            ((ScreenLauncher) Current.MainWindow).ViewModel = null;
            Current.MainWindow = null;
            Shell shell = new Shell();
            Current.MainWindow = shell;
            Current.MainWindow.Show();

            // The Canvas in the VB and the TVs area. Also used in a static context.
            if (Current.MainWindow.Content is Viewbox)
            {
                // Stays null when the Shell content is not a Viewbox or its child is not a Canvas.
                MainContainer = ((Viewbox) Current.MainWindow.Content).Child as Canvas;
            }
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            // The exception is logged but Handled is never set, so WPF still terminates the app.
            LogManager.GetCurrentClassLogger().Error(dispatcherUnhandledExceptionEventArgs.Exception.Message, dispatcherUnhandledExceptionEventArgs.Exception);
        }
    }
}
