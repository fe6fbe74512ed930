using DorroVikClassLibrary;

namespace BrineRa
{
    public class RunLoggingToolAsync
    {
        /// <summary>
        /// Runs on a worker thread. Only DorroVikCLException is caught and reported through
        /// the ref parameters; any other exception propagates to the awaiting caller. result is
        /// never set to true here, so the caller must initialise it.
        /// </summary>
        public static void LogReportingStarted(
            DorroVikCL loggingTool,
            string focusUndoFileszipFileName,
            bool cleanUpLogFolder,
            string zipFileName,
            ref string errorString,
            ref bool result)
        {
            try
            {
                // The log archive is always made first; the focus-undo archive follows only after
                // it succeeds.
                loggingTool.RunLoggingTools(true, false, cleanUpLogFolder, zipFileName);

                // Archiving the files modified when running Initiality Focus Check after the last initialization.
                if (focusUndoFileszipFileName.Length > 0)
                {
                    loggingTool.MakeFocusUndoFilesArchive(focusUndoFileszipFileName);
                }
            }
            catch (DorroVikCLException e)
            {
                result = false;
                errorString = e.Message;
            }
        }
    } // class
}
