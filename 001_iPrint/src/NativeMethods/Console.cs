/*
 * Declares Win32 calls that create, attach and release a process console, find the desktop or
 * foreground window, and find which process owns a window.
 */
using System;
using System.Runtime.InteropServices;

namespace iPrint.NativeMethods
{
    public static class Console
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int AllocConsole();

        /// <summary>
        /// Passing -1 attaches to the parent process's console.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int FreeConsole();

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
    }
}
