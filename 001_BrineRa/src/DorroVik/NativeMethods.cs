/*
 * Declares kernel32 console entry points for attaching to a parent's console, creating a new
 * console, or detaching from one.
 */
using System;
using System.Security.Principal;
using System.Windows;

namespace DorroVik
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Passing -1 to AttachConsole attaches to the console of the parent process.
        /// </summary>
        public const Int32 ATTACH_PARENT_PROCESS = -1;
        
        /// <summary>
        /// SetLastError lets a failed AttachConsole be examined through Marshal.GetLastWin32Error.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32", SetLastError = true)]
        public static extern bool AttachConsole(int dwProcessId);

        [System.Runtime.InteropServices.DllImport("kernel32")]
        public static extern bool AllocConsole();

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool FreeConsole();
    }
}
