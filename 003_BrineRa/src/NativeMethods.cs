/*
 * Declares the kernel32 console functions used to attach to the parent process's console, create a
 * new console, or detach from the current one.
 */
using System;

/************************************************************************/
/* File derived from KB:
 * http://support.microsoft.com/kb/(927366)/en-us
 * (https://support.microsoft.com/en-us/kb/927366)
/************************************************************************/
namespace BrineRa
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Passed to AttachConsole, the value -1 means attach to the parent process's console
        /// instead of a given process ID.
        /// </summary>
        public const Int32 ATTACH_PARENT_PROCESS = -1;

        [System.Runtime.InteropServices.DllImport("kernel32", SetLastError = true)]
        public static extern bool AttachConsole(Int32 dwProcessId);

        [System.Runtime.InteropServices.DllImport("Kernel32")]
        public static extern void AllocConsole();

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool FreeConsole();




    }
}
