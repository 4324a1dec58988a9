using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace CalteLio.Manager
{
    /// <summary>Finds another running copy of the program and asks what to do with it.</summary>
    public static class MultProcessUtil
    {
        private const int SW_RESTORE = 9;

        /// <summary>The other running copy of this program, or null.</summary>
        public static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            return Process.GetProcessesByName(current.ProcessName)
                .FirstOrDefault(p => p.Id != current.Id && p.MainModule.FileName == current.MainModule.FileName);
        }

        /// <summary>
        /// Asks whether to keep the running copy: true keeps it and brings it to the front; false
        /// lets the caller end it.
        /// </summary>
        public static bool HandleRunningInstance(Process instance)
        {
            MessageBoxResult result = MessageBox.Show(
                "CalteLio is already running. Keep the running copy?\n(No closes it and starts a new one.)",
                "CalteLio", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return false;
            ShowWindowAsync(instance.MainWindowHandle, SW_RESTORE);
            SetForegroundWindow(instance.MainWindowHandle);
            return true;
        }

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
