/*
 * Switches the standard input console between single-keystroke and line-buffered reading through
 * kernel32. Each method reads the current input mode, changes only the line and echo bits, and
 * writes the mode back. The controller calls EnableCharMode just before reading one key and
 * EnableLineMode right after it.
 */
using System;
using System.Runtime.InteropServices;

namespace DirClean
{
	public class Console
	{
		private const int STD_INPUT_HANDLE = -10;
		private const int ENABLE_LINE_INPUT = 2;
		private const int ENABLE_ECHO_INPUT = 4;

		public Console()
		{
		}

		[DllImport("kernel32", EntryPoint="GetStdHandle")]
		public static extern IntPtr GetStdHandle(int nStdHandle);
		[DllImport("kernel32", EntryPoint="GetConsoleMode")]
		public static extern bool GetConsoleMode(IntPtr hConsoleHandle, ref int pmode);
		[DllImport("kernel32", EntryPoint="SetConsoleMode")]
		public static extern bool SetConsoleMode(IntPtr hConsoleHandle, int mode);

		public static void EnableCharMode() 
		{
			IntPtr stdIn;
			int mode = 0;

			stdIn = GetStdHandle(STD_INPUT_HANDLE);
			GetConsoleMode(stdIn, ref mode);
			// Clearing both bits lets a read return after one keypress without echoing it; other
			// mode bits stay untouched.
			mode &= ~(ENABLE_LINE_INPUT | ENABLE_ECHO_INPUT);
			SetConsoleMode(stdIn, mode);
		}

		public static void EnableLineMode() 
		{
			IntPtr stdIn;
			int mode = 0;
			stdIn = GetStdHandle(STD_INPUT_HANDLE);
			GetConsoleMode(stdIn, ref mode);
			mode |= ENABLE_LINE_INPUT | ENABLE_ECHO_INPUT;
			SetConsoleMode(stdIn, mode);
		}
	}
}
