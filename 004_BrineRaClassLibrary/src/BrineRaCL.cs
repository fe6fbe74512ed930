/*
 * Allocates a fixed-size unmanaged block, builds a native helper in it and keeps the pointer for
 * later calls. Disposal follows the Dispose(bool) pattern: the managed path runs UnmanagedCode
 * once, guarded by m_isDisposed.
 */
using System;
using System.Runtime.InteropServices;

namespace BrineRaClassLibrary
{
    public partial class BrineRaCL : IDisposable
    {
        /// <summary>
        /// The constructor allocates this many bytes, and Construct runs inside that block.
        /// </summary>
        private const int NativeHelperSize = 320;

        private unsafe BrineRaWin32* m_nmScanneHelperWin32;
        private WpfCallback m_pointerToWPF;
        private CLCallback m_pointerToCL;
        private bool m_isDisposed;

        public unsafe BrineRaCL()
        {
            m_isDisposed = false;
            BrineRaWin32* nativeHelper = (BrineRaWin32*)Marshal.AllocHGlobal(NativeHelperSize);
            bool constructed = false;
            // If Construct throws, constructed stays false and the finally frees the block, so a
            // failed construction does not leak it.
            try
            {
                m_nmScanneHelperWin32 = nativeHelper != null ? nativeHelper->Construct() : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Marshal.FreeHGlobal((IntPtr)nativeHelper);
                }
            }
        }

        public unsafe void CleanPointers()
        {
            m_nmScanneHelperWin32->ClearCallbacks();
            // Keeps both delegates reachable until the native callbacks are cleared, so collection
            // cannot free them first.
            GC.KeepAlive(m_pointerToWPF);
            GC.KeepAlive(m_pointerToCL);
        }

        public delegate void WpfCallback(string @string);

        public unsafe delegate void CLCallback(NativeString* @string);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool releaseManagedObjects)
        {
            if (releaseManagedObjects)
            {
                ManagedCode();
            }
            else
            {
                // The false path calls UnmanagedCode directly, without the m_isDisposed check.
                UnmanagedCode();
            }
        }

        private void ManagedCode()
        {
            if (!m_isDisposed)
            {
                UnmanagedCode();
                m_isDisposed = true;
            }
        }
    }
}
