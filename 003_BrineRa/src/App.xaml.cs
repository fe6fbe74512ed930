/*
 * Starts the WPF application. When command-line arguments are given, it first runs a console mode
 * that imports, exports or transfers dynamic settings through a zip archive, then continues normal
 * startup. A named mutex detects whether another instance already created it, and if so the app is
 * shut down. A console is only attached or allocated when an error message has to be printed.
 * Unhandled dispatcher exceptions are shown in a message box and end the application.
 */
using NMProfileTransferToolClassLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace BrineRa
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static Skin Skin { get; set; } = Skin.Dark;

        /// <summary>
        /// Kept in a static field so the mutex stays referenced for the application's lifetime.
        /// </summary>
        private static Mutex _mutex = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            bool createNew;
            // The caller asks for initial ownership; createNew comes back false when a mutex with
            // this name already exists.
            _mutex = new Mutex(true, "BrineRa", out createNew);
            if (e.Args.Length > 0)
            {
                ConsoleMain(e.Args);

                // The flag is only set when a new console was allocated, so a console borrowed
                // from the parent process is never freed here.
                if (consoleInitialised)
                {
                    NativeMethods.FreeConsole();
                }
            }

            if (!createNew)
            {
                // Console mode has already run by this point, even in a second instance.
                App.Current.Shutdown();
            }
            base.OnStartup(e);
        }

        #region Console methods

        private static bool consoleInitialised = false;

        private static void PrintConsoleOutput(string message)
        {
            if (!consoleInitialised)
            {
                // -1 attaches to the parent process's console; if that fails, for example when
                // there is no parent console, a new console window is allocated instead.
                if (!NativeMethods.AttachConsole(-1))
                {
                    NativeMethods.AllocConsole();
                    consoleInitialised = true;
                }
            }

            Console.WriteLine(message);
        }

        private static void ConsoleMain(string[] args)
        {
            bool success = true;
            string outputMsg = "OK.";
            // Lower-casing makes option matching case-insensitive, but it also lower-cases the
            // path passed on.
            List<string> lArgs = args.ToList().ConvertAll(x => x.ToLower());

            /* ARGUMENT: -h, -help
             *
             * Description:
             * If one of these params is passed as an argument, or the argument count is not two, print the help/usage message
             */
            if (lArgs[0].Equals("-h") || lArgs[0].Equals("-help") || lArgs.Count != 2)
            {
                // Example: "-export" with no path gives a count of 1, so usage is printed.
                success = false;
                outputMsg = "\nUsage: BrineRa -import|-export C:\\pathtoTheZipFile\\zipFileName.zip";
            }
            /* ARGUMENT: -import C:\pathtoTheZipFile\zipFileName.zip
             *
             * Description:
             * Import the dynamic settings from the compressed zip archive.
             */
            else if (lArgs[0].Equals("-import"))
            {
                // The import reports failure by returning non-empty text.
                if (NMProfileTransferToolCL.OnImportDynamicSettings(lArgs[1]).Length > 0)
                {
                    success = false;
                    outputMsg = "\nThe import failed. Check your input parameters (such as the input file path) and try again.";
                }
            }
            /* ARGUMENT: -export C:\pathtoTheZipFile\zipFileName.zip
             *
             * Description:
             * Export the current dynamic settings to a compressed zip archive.
             */
            else if (lArgs[0].Equals("-export"))
            {
                if (!NMProfileTransferToolCL.OnExportDynamicSettings(lArgs[1]))
                {
                    success = false;
                    outputMsg = "\nThe export did not succeed. Check your input parameters and try again.";
                }
            }
            /* ARGUMENT: -ftfpmt C:\pathtoTheZipFile\zipFileName.zip
             *
             * Description:
             * Transfer the dynamic settings using the compressed zip archive.
             */
            else if (lArgs[0].Equals("-ftfpmt"))
            {
                if (!NMProfileTransferToolCL.OnTransferDynamicSettings(lArgs[1]))
                {
                    success = false;
                    outputMsg = "\nThe profile transfer failed.\nAn archive file should have been generated before any changes were made. It is strongly advised to backup this archive file.";
                }
            }
            else
            {
                success = false;
                // Only reached with exactly two arguments, so lArgs[1] exists.
                outputMsg = "\nInvalid arguments: " + lArgs[0] + " and " + lArgs[1];
            }

            // Printout for any errors that may occured
            if (!success) { PrintConsoleOutput(outputMsg); }
        }

        #endregion

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("An unhandled exception has occurred: " + e.Exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled stops it from tearing down the process, so Shutdown
            // can end it in an orderly way.
            e.Handled = true;

            Application.Current.Shutdown();
        }
    }
}
