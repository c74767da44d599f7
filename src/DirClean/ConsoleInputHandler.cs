/*
 * Switches the Windows console's standard input between reading keystrokes one at a time without
 * echo and the usual line-buffered, echoed input. Each method reads the current mode flags through
 * kernel32, clears or sets only the line-input and echo bits, and writes the flags back, so all
 * other mode bits stay as they were.
 */
using System;
using System.Runtime.InteropServices;

namespace DirClean
{
    class ConsoleInputHandler
    {
        #region PInvoke Import

        [ DllImport( "kernel32" ) ]
        internal extern static IntPtr GetStdHandle( int nStdHandle );

        private const int STD_INPUT_HANDLE = -10;

        [ DllImport( "kernel32" ) ]
        internal extern static bool GetConsoleMode( IntPtr hConsoleHandle, ref int pmode );
        [ DllImport( "kernel32" ) ]
        internal extern static bool SetConsoleMode( IntPtr hConsoleHandle, int mode );

        private const int ENABLE_LINE_INPUT = 2;
        private const int ENABLE_ECHO_INPUT = 4;

        #endregion


        #region Console Character Input Mode

        internal static void EnableCharMode()
        {
            
            IntPtr ipHandle;

            int iMode = 0;

            ipHandle = GetStdHandle( STD_INPUT_HANDLE );

            GetConsoleMode(ipHandle, ref iMode );

            // The two flags combine to 6, and inverting that keeps every bit except those two, so
            // a mode of 7 becomes 1.
            int iMask = ~ (ENABLE_LINE_INPUT | ENABLE_ECHO_INPUT);

            iMode &= iMask;

            SetConsoleMode(ipHandle, iMode );

        }

        #endregion

        #region Console Line Input Mode

        internal static void EnableLineMode()
        {
            
            IntPtr ipHandle;

            int iMode = 0;

            ipHandle = GetStdHandle( STD_INPUT_HANDLE );

            GetConsoleMode(ipHandle, ref iMode );

            // Setting both bits restores the normal mode, so a mode of 1 becomes 7.
            iMode |= ENABLE_LINE_INPUT | ENABLE_ECHO_INPUT;

            SetConsoleMode(ipHandle, iMode );

        }

        #endregion

    }
}
