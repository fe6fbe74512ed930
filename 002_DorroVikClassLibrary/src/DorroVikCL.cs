/*
 * Wraps a native logging tool object that lives in unmanaged memory and routes its console and
 * progress output back into managed code. The constructor builds the native object and registers a
 * console callback. SetProgressCallbackFunction registers a progress callback, and the other
 * public methods forward straight to the native object. Each callback is a managed delegate kept
 * in a field and wrapped by a second delegate that turns the native char pointer into a string;
 * native code receives that wrapper as a function pointer. Dispose clears both pointers.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DorroVikClassLibrary
{
    public class DorroVikCL : IDisposable
    {
        private unsafe DorroVik* m_loggingToolWin32;
        private ProgressCallback m_pointerToWPF;
        // windows delegate pointer
        ProgressCallbackToNative m_pointerToCL;
        // C# delegate pointer
        private ConsolePrint m_consolePrintManaged;
        // C# delegate class
        private ConsolePrintToNative m_consolePrintNative;
        // C++ function parameter

        public unsafe DorroVikCL()
        {
            // Reserves unmanaged memory the size of DorroVik and constructs the object in place;
            // the pointer that Construct returns is the one kept.
            m_loggingToolWin32 = ((DorroVik*)Marshal.AllocHGlobal(sizeof(DorroVik)))->Construct();

            m_consolePrintManaged = Console.WriteLine;
            // new string(char*) reads 16-bit chars up to a null terminator, so native code must
            // pass null-terminated wide text.
            m_consolePrintNative = text => m_consolePrintManaged(new string(text));
            // The function pointer is valid only while its delegate is alive, and the field keeps
            // the delegate reachable.
            m_loggingToolWin32->SetConsoleFuncPtr(Marshal.GetFunctionPointerForDelegate(m_consolePrintNative));
        }

        public unsafe void SetProgressCallbackFunction(ProgressCallback progressCallback)
        {
            m_pointerToWPF = progressCallback;
            // m_pointerToWPF is read on every call, so a later call to this method redirects
            // progress to the new callback.
            m_pointerToCL = (str, process) => m_pointerToWPF(new string(str), process);
            m_loggingToolWin32->SetProgressFuncPtr(Marshal.GetFunctionPointerForDelegate(m_pointerToCL));
        }

        public unsafe string GetVariousToolSettingsAsXml()
        {
            return m_loggingToolWin32->GetVariousToolSettingsAsXml();
        }

        public unsafe void RunLoggingTools(bool reportProgress, bool printToConsole, bool cleanUpLogFolder, string zipFileName)
        {
            m_loggingToolWin32->RunLoggingTools(reportProgress, printToConsole, cleanUpLogFolder, zipFileName);
        }

        public unsafe void MakeFocusUndoFilesArchive(string zipFileName)
        {
            m_loggingToolWin32->MakeFocusUndoFilesArchive(zipFileName);
        }

        public unsafe void CleanPointers()
        {
            // delete current set of console/progress functions
            m_loggingToolWin32 -> SetConsoleFuncPtr(0);
            m_loggingToolWin32 -> SetProgressFuncPtr(0);

            // keep the delegates alive until the native pointers are cleared
            GC.KeepAlive(m_pointerToWPF);
            // Keeping the delegates reachable until this point means they cannot be collected
            // before native code drops its pointers.
            GC.KeepAlive(m_pointerToCL);
        }

        // implement IDisposable
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // When disposing is false, nothing is released.
            if (disposing)
            {
                // free unmanaged objects
                this.CleanPointers();
            }
        }

        // public, so available from WPF code
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // create different possible delegate classes
        public delegate void ConsolePrint(string text);
        public unsafe delegate void ConsolePrintToNative(char* text);
        // unmanaged, pointer to char

        public delegate void ProgressCallback(string text, int process);
        public unsafe delegate void ProgressCallbackToNative(char* str, int process);
        // unmanaged, pointer to char
    }
}
