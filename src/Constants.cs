/*
 * Holds the command-line switches, their default flag values, the help text and the table of
 * recognised options that the controller checks every argument against.
 */
namespace DirClean
{
	public class Constants
	{
		/// <summary>
		/// All behaviour flags start off, and each switch can only turn its flag on, so repeating a
		/// switch changes nothing.
		/// </summary>
		public const bool DEFAULT_RECURSE = false;
		public const bool DEFAULT_CONSOLE = false;
		public const bool DEFAULT_DELETE = false;
		public const bool DEFAULT_HIDDEN = false;
		public const bool DEFAULT_CONFIRM_EACH_DELETE = false;
		public const bool DEFAULT_SILENT = false;
		public const string INITIAL_DIR = "-i";
		public const string RECURSIVE = "-r";
		public const string LOG_TO_CONSOLE = "-c";
		public const string CONFIRM_EACH_DELETE = "-p";
		public const string DELETE = "-d";
		public const string HELP = "-h";
		public const string HIDDEN = "-e";
		public const string SILENT = "-s";

		public Constants()
		{
		}

		/// <summary>
		/// Printed for -h and also when the program gets no arguments at all.
		/// </summary>
		public static readonly string HELP_TEXT = "\nDirClean v1.0.1\n------------------------------------------------------------------\n\t-h\tDISPLAY HELP\n\t-i\tDIRECTORY TO START IN.\n\t-r\tRECURSE DIRECTORIES.\n\t-c\tLOG EMPTY DIRECTORIES TO CONSOLE.\n\t-p\tPROMPT TO CONFIRM EACH DELETE.\n\t-d\tDELETE EMPTY DIRECTORIES.\n\t-e\tTREAT DIRECTORIES WITH ONLY HIDDEN FILES AS EMPTY.\n\t-s\tSILENT, NO CONSOLE OUTPUT AND NO USER INTERACTION.\n\n\nEXAMPLE USAGE\n\n\tDIRCLEAN -i 'C:\\TEMP' -r -c -p -e -d\n";

		/// <summary>
		/// Only -i takes a value. ScanOptions treats any argument missing from this table as
		/// invalid unless it directly follows -i, where it is read as the start directory.
		/// </summary>
		public static readonly Option[] options = new Option[] 
													{
														new Option(INITIAL_DIR, true),
														new Option(RECURSIVE, false),
														new Option(LOG_TO_CONSOLE, false),
														new Option(CONFIRM_EACH_DELETE, false),
														new Option(DELETE, false),
														new Option(HIDDEN, false),
														new Option(HELP, false),
														new Option(SILENT, false)
													};
	}
}
