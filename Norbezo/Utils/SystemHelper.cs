/*
 * Wraps Windows shell and WPF calls for a kiosk-style shell. It covers hiding or showing the
 * taskbar, keeping a single running instance, restarting Explorer when it is absent, turning off
 * touch gestures on a window, and reading a MAC address. The taskbar methods fill an Appbardata
 * struct and send it through SHAppBarMessage. The other methods stand alone.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Norbezo.Utils
{
    public static class SystemHelper
    {
        #region ENUM

        /// <summary>
        /// The numeric values are the message codes that SHAppBarMessage expects, so their order
        /// and values must not change.
        /// </summary>
        public enum AppBarMessages
        {
            New = 0,
            Remove = 1,
            QueryPos = 2,
            SetPos = 3,
            GetState = 4,
            GetTaskBarPos = 5,
            Activate = 6,
            GetAutoHideBar = 7,
            SetAutoHideBar = 8,
            WindowPosChanged = 9,
            SetState = 10
        }

        public enum AppBarStates
        {
            AutoHide = 0x01,
            AlwaysOnTop = 0x02
        }

        #endregion

        #region STRUCT

        /// <summary>
        /// The field order mirrors the native structure that SHAppBarMessage reads, and cbSize must
        /// be set to the marshaled size before each call.
        /// </summary>
        public struct Appbardata
        {
            public uint cbSize;
            public IntPtr hWnd;

            public uint uCallbackMessage;
            public uint uEdge;
            public RECT rc;
            public int lParam;
        }

        public struct RECT
        {
            public int left, top, right, bottom;
        }

        #endregion


        #region DLL IMPORT

        [DllImport("DisableTouch.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetTouchDisableProperty")]
        private static extern bool SetTouchDisableProperty(IntPtr hWnd);


        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        static extern bool SetForegroundWindow(IntPtr hWnd);


        [DllImport("shell32.dll", EntryPoint = "SHAppBarMessage")]
        public static extern uint SHAppBarMessage(uint dwMessage, ref Appbardata pData);


        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        static extern int FindWindow(string className, string windowText);

        #endregion

        #region METHODS

        public static void SetTaskbar_AutoHide()
        {
            var abd = new Appbardata();
            abd.cbSize = (uint)Marshal.SizeOf(abd);
            // Shell_TrayWnd is the window class of the taskbar, and a null title matches any
            // window of that class.
            abd.hWnd = new IntPtr(FindWindow("Shell_TrayWnd", null));

            // With SetState, lParam replaces the whole taskbar state, so AutoHide alone also
            // clears AlwaysOnTop.
            abd.lParam = (int)AppBarStates.AutoHide;

            SHAppBarMessage((uint)AppBarMessages.SetState, ref abd);
        }

        public static void IsAppAlreadyRunning()
        {
            // The check is skipped under a debugger so that a debug session can run beside an
            // installed instance.
            if (!Debugger.IsAttached)
            {
                Process currentProcess = Process.GetCurrentProcess();

                // Another process with the same name but a different Id counts as an earlier
                // instance.
                Process proc = Process.GetProcessesByName(currentProcess.ProcessName)
                    .ToList().FirstOrDefault(proc2 => proc2.Id != currentProcess.Id);

                if(proc != null)
                {
                    SetForegroundWindow(proc.MainWindowHandle);

                    // Closes this WPF application after handing focus to the instance that was
                    // already running.
                    Application.Current.Shutdown();
                }
            }
        }

        public static void SetTaskbar_Show()
        {
            var abd = new Appbardata();
            abd.cbSize = (uint)Marshal.SizeOf(abd);
            abd.hWnd = new IntPtr(FindWindow("Shell_TrayWnd", null));

            // Sending only AlwaysOnTop clears AutoHide, which undoes SetTaskbar_AutoHide.
            abd.lParam = (int)AppBarStates.AlwaysOnTop;

            SHAppBarMessage((uint)AppBarMessages.SetState, ref abd);
        }

        public static void CleanSecureShell()
        {
            // Explorer is started from the Windows folder only when no explorer process exists, so
            // running instances are never duplicated.
            if (Process.GetProcessesByName("explorer").Length == 0)
                Process.Start(Path.Combine(Environment.GetEnvironmentVariable("windir"), "explorer.exe"));
        }

        public static void RemoveWindowsGesture(Window currentWindow)
        {
            Stylus.SetIsTapFeedbackEnabled(currentWindow, false);
            Stylus.SetIsPressAndHoldEnabled(currentWindow, false);
            Stylus.SetIsTouchFeedbackEnabled(currentWindow, false);

            // WindowInteropHelper.Handle is zero until the window's native source exists, so call
            // this after the window has been shown.
            SetTouchDisableProperty(new WindowInteropHelper(currentWindow).Handle);
        }
        
        public static PhysicalAddress GetMacAddress()
        {
            // Returns the address of the first interface in enumeration order, which may be a
            // loopback or virtual adapter. It returns null when there are no interfaces.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Select(adapter => adapter.GetPhysicalAddress()).FirstOrDefault();
        }

        #endregion
    }
}
