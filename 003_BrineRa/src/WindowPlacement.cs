/*
 * Converts a window's placement to XML text and back. GetPlacement asks user32 to fill a
 * WINDOWPLACEMENT and serializes it with the one shared XmlSerializer. SetPlacement deserializes
 * the text, resets the length and flags fields, turns a minimized state into a normal one, and
 * hands the struct back to user32. The text holds every public field of the struct and its nested
 * POINT and RECT values.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace WindowPlacementExample
{
    /// <summary>
    /// Keeps a window's placement (position, size and state) as text, through user32's
    /// GetWindowPlacement and SetWindowPlacement.
    /// </summary>
    public static class WindowPlacement
    {
        /// <summary>
        /// These are showCmd values from the Win32 ShowWindow set. SetPlacement checks only for the
        /// minimized value and replaces it with the normal one.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        /// <summary>
        /// Sequential layout keeps the fields in their declared order, which must match the native
        /// struct that user32 reads and writes; reordering any field here breaks the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// user32 needs this set to the struct's size before each call, so both methods set it
            /// from Marshal.SizeOf.
            /// </summary>
            public int length;
            public int flags;
            public int showCmd;
            public POINT minPosition;
            public POINT maxPosition;
            public RECT normalPosition;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// The serializer is built once for the struct type and reused by both methods.
        /// </summary>
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        public static string GetPlacement(IntPtr windowHandle)
        {
            WINDOWPLACEMENT placement = new WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)) };
            GetWindowPlacement(windowHandle, ref placement);
            using (StringWriter writer = new StringWriter())
            {
                s_serializer.Serialize(writer, placement);
                return writer.ToString();
            }
        }

        /// <summary>
        /// An empty placement, as at the first start, leaves the window as it is; a minimized one
        /// comes back as a normal window.
        /// </summary>
        public static void SetPlacement(IntPtr windowHandle, string placementAsText)
        {
            if (string.IsNullOrEmpty(placementAsText))
            {
                return;
            }

            WINDOWPLACEMENT placement;
            using (StringReader reader = new StringReader(placementAsText))
            {
                placement = (WINDOWPLACEMENT)s_serializer.Deserialize(reader);
            }
            // The size is set again after deserializing, so text with a missing or wrong length
            // still gives a valid struct. Flags is cleared, so no flag taken from the saved text
            // reaches SetWindowPlacement.
            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            placement.flags = 0;
            if (placement.showCmd == SW_SHOWMINIMIZED)
            {
                placement.showCmd = SW_SHOWNORMAL;
            }
            SetWindowPlacement(windowHandle, ref placement);
        }
    }
}
