/*
 * Connects BrineRaCL to its native device helper. StoreCallbackFunction wraps the WPF callback in
 * a delegate that copies a NativeString into a managed string, then passes that delegate's
 * function pointer to the helper. UnmanagedCode releases the helper.
 */
using System;
using System.Runtime.InteropServices;

namespace BrineRaClassLibrary
{
    public partial class BrineRaCL
    {
        public unsafe void StoreCallbackFunction(WpfCallback wpfCallback)
        {
            // Both delegates are kept in fields because the helper holds only a raw function
            // pointer to m_pointerToCL, and that pointer does not keep the delegate alive.
            m_pointerToWPF = wpfCallback;
            m_pointerToCL = nativeString => m_pointerToWPF(new string(nativeString->m_buffer, 0, nativeString->m_length));
            m_nmScanneHelperWin32->StoreCallback(Marshal.GetFunctionPointerForDelegate(m_pointerToCL));
        }

        public unsafe string OnGetAvailableDevicesAsXml()
        {
            return m_nmScanneHelperWin32->GetAvailableDevicesAsXml();
        }

        /// <summary>
        /// Releases the helper once: its callbacks are cleared and its block freed.
        /// </summary>
        private unsafe void UnmanagedCode()
        {
            if (m_nmScanneHelperWin32 != null)
            {
                m_nmScanneHelperWin32->ClearCallbacks();
                Marshal.FreeHGlobal((IntPtr)m_nmScanneHelperWin32);
                m_nmScanneHelperWin32 = null;
            }
        }
    }
}
