/*
 * Finds empty folders under a start directory and optionally lists or deletes them. Main parses
 * switches into static flags, then CheckFolders walks the tree adding candidate empty paths to
 * _empties. Whenever a folder holds files, GetParents records its ancestors in _parents and those
 * are removed from _empties. Main then lists, prompts for or deletes each remaining path. All
 * output passes through WriteConsoleMessage, so -s suppresses it.
 */
using System;
using System.Collections;
using System.IO;

namespace DirClean
{
	class Controller
	{
		private static string _initialDir = "";
		private static bool _recursive = Constants.DEFAULT_RECURSE;
		private static bool _logToConsole = Constants.DEFAULT_CONSOLE;
		private static bool _delete = Constants.DEFAULT_DELETE;
		private static bool _hidden = Constants.DEFAULT_HIDDEN;
		private static bool _confirmEachDelete = Constants.DEFAULT_CONFIRM_EACH_DELETE;
		private static bool _silent = Constants.DEFAULT_SILENT;
		/// <summary>
		/// Entries in _parents are only ever added, so it holds the ancestors from every branch
		/// scanned so far.
		/// </summary>
		private static ArrayList _empties = new ArrayList();
		private static ArrayList _parents = new ArrayList();

		[STAThread]
		private static void Main(string[] args)
		{
			ScanOptions(args);
			// When no -i value was given the program simply ends; only a non-empty path that does
			// not exist reports an error.
			if (!Directory.Exists(_initialDir))
			{
				if (_initialDir != null && _initialDir.Length > 0)
				{
					WriteConsoleMessage(_initialDir + " is not a valid path!");
					return;
				}
			}
			else
			{
				// A full path without a trailing separator matches the form of the strings
				// GetParents builds, so Remove can find them in _empties.
				CheckFolders(Path.TrimEndingDirectorySeparator(Path.GetFullPath(_initialDir)), true);
				if (_logToConsole || _confirmEachDelete)
				{
					WriteConsoleMessage("\nThe following directories are empty");
					if (_delete)
					{
						WriteConsoleMessage(" and will be deleted...\n\n");
					}
					else
					{
						WriteConsoleMessage("...\n\n");
					}
					
					if (_empties.Count > 0)
					{
						foreach(string str in _empties)
						{
							// A prompt appears only with both -d and -p and without -s; -p without
							// -d just lists the folders.
							if (_delete && _confirmEachDelete && !_silent)
							{
								// Char mode makes the one-character Read return on a single
								// keypress. Line mode is restored immediately so the closing
								// ReadLine behaves normally.
								Console.EnableCharMode();
								char[] read = new char[1];
								WriteConsoleMessage("\t" + str + " Sure (y/n)? ");
								System.Console.In.Read(read,0,1);
								Console.EnableLineMode();
								if (read[0] == 'Y' || read[0] == 'y')
								{
									try
									{
										Directory.Delete(str, true);
										WriteConsoleMessage(" DELETED");
									}
									catch
									{}
								}
								
								WriteConsoleMessage("\n");
							}
							else if (_delete)
							{
								try
								{ Directory.Delete(str, true); }
								catch
								{}
								finally
								{
									WriteConsoleMessage("\t" + str + " DELETED");
								}
							}
							else
							{
								WriteConsoleMessage("\t" + str + "\n");
							}
						}
					}
					else
					{
						WriteConsoleMessage("\tNone found!");
					}
					WriteConsoleMessage("\n\nPress enter to quit...");
					if (!_silent)
					{
						System.Console.In.ReadLine();
					}
				}
				else
				{
					// Without -c or -p, deletion runs without output and failures are ignored.
					if (_empties.Count > 0)
					{
						foreach(string str in _empties)
						{ 
							if (_delete)
							{
								try
								{ Directory.Delete(str, true); }
								catch
								{}
							}
						}
					}
					else
					{
						WriteConsoleMessage("\tNone found!");
					}
				}
			}
		}

		/// <summary>
		/// start is true only for the top-level call. Example, recursive scan of C:\T holding only
		/// folders a (one file) and b (nothing): C:\T is added as provisionally empty, a's scan
		/// puts C:\T and C:\ in _parents and strips C:\T, then b is added, leaving C:\T\b.
		/// </summary>
		private static void CheckFolders(string path, bool start)
		{
			try
			{
				string[] dirs = Directory.GetDirectories(path);
				string[] files = Directory.GetFiles(path);
				ArrayList aListFile = new ArrayList();
				ArrayList aListDir = new ArrayList();
				ArrayList aHiddenList = new ArrayList();
				
				for (int i=0; i<files.Length; i++)
				{
					aListFile.Add(files[i]);
				}

				for (int i=0; i<dirs.Length; i++)
				{
					aListDir.Add(dirs[i]);
				}

				// A flags enum's ToString lists its set names, such as "ReadOnly, Hidden", so the
				// substring test finds Hidden in any combination. Hidden files are removed after
				// the loop because changing aListFile inside its own foreach would throw.
				if (_hidden)
				{
					FileAttributes attrib;
					foreach(string str in aListFile)
					{
						attrib = File.GetAttributes(str);
						if (attrib.ToString().IndexOf("Hidden") >= 0)
						{
							aHiddenList.Add(str);
						}
					}

					foreach(string str in aHiddenList)
					{
						aListFile.Remove(str);
					}
					aListFile.TrimToSize();
				}

				// A folder with neither files nor subfolders counts as empty whether or not
				// recursion is on.
				if (aListDir.Count <= 0 && aListFile.Count <= 0)
				{
					_empties.Add(path);
					WriteConsoleMessage(".");
				}
				else if (_recursive && aListFile.Count <= 0)
				{
					// With recursion, a folder holding only subfolders is added before its
					// children are scanned, so a descendant with files can still remove it.
					_empties.Add(path);
					WriteConsoleMessage(".");
					foreach (string str in aListDir)
					{
						CheckFolders(str, false);
					}
				}
				else if (_recursive)
				{
					foreach (string str in aListDir)
					{
						CheckFolders(str, false);
					}

					// The top folder's ancestors lie outside the scan, so only nested folders with
					// files record their parents.
					if (!start)
					{
						GetParents(path);
					}
					foreach (string str in _parents)
					{
						_empties.Remove(str);
					}
					_empties.TrimToSize();
					_empties.Sort();
				}
			}
			catch
			{
				// A folder that can't be scanned may hold files: its parents are not empty.
				if (!start)
				{
					GetParents(path);
					foreach (string str in _parents)
					{
						_empties.Remove(str);
					}
				}
			}
		}
		
		/// <summary>
		/// Climbs to the root recording each ancestor once. At the root GetParent returns null and
		/// ToString throws, and the caller's catch ends the recursion.
		/// </summary>
		private static void GetParents(string path)
		{
			string p = Directory.GetParent(path).ToString();
			if (!_parents.Contains(p))
			{
				_parents.Add(p);
			}
			try
			{ GetParents(p);	}
			catch
			{ }
		}

		/// <summary>
		/// Switches match exactly and case-sensitively. For "-i C:\T -r", -i takes C:\T; the loop
		/// still visits C:\T, but because it follows -i no error is shown.
		/// </summary>
		private static void ScanOptions(string[] args)
		{
			int i = 0;
			int length = args.Length;
			
			if (length > 0)
			{
				for (i = 0; i < length; i++)
				{
					if (IsValidOption(args[i]))
					{
						if (ValueIsRequired(args[i]))
						{
							if ((i+1) >= length)
							{
								WriteConsoleMessage(args[i] + " requires a value.");
							}
							else if (IsValidOption(args[i+1]))
							{
								// A following switch is not taken as the value, so "-i -r" leaves
								// _initialDir empty and the run ends quietly.
								WriteConsoleMessage(args[i] + " requires a value.");
							}
							else if (args[i].Equals(Constants.INITIAL_DIR))
							{
								_initialDir = args[i+1];
							}
						}
						else
						{
							if (args[i].Equals(Constants.HELP))
							{
								WriteConsoleMessage(Constants.HELP_TEXT);
							}
							if (args[i].Equals(Constants.RECURSIVE))
							{
								_recursive = true;
							}
							if (args[i].Equals(Constants.LOG_TO_CONSOLE))
							{
								_logToConsole = true;
							}
							if (args[i].Equals(Constants.DELETE))
							{
								_delete = true;
							}
							if (args[i].Equals(Constants.HIDDEN))
							{
								_hidden = true;
							}
							if (args[i].Equals(Constants.CONFIRM_EACH_DELETE))
							{
								_confirmEachDelete = true;
							}
							if (args[i].Equals(Constants.SILENT))
							{
								_silent = true;
							}
						}
					}
					else if ((i-1) >= 0)
					{
						if (!ValueIsRequired(args[i-1]))
						{
						WriteConsoleMessage("Invalid option: " + args[i] + " not recognised.\n");
						}
					}
					else
					{
						WriteConsoleMessage("Invalid option: " + args[i] + " not recognised.\n");
					}
				}
			}
			else
			{
				WriteConsoleMessage(Constants.HELP_TEXT);
			}
		}

		private static bool IsValidOption(string arg)
		{
			bool retVal = false;
			foreach (Option o in Constants.options)
			{
				if (o.GetName().Equals(arg))
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		private static bool ValueIsRequired(string arg)
		{
			bool retVal = false;
			foreach (Option o in Constants.options)
			{
				if (o.GetName().Equals(arg) && o.ValueRequired())
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Prompts and the final ReadLine are guarded by _silent separately, since this only
		/// silences output.
		/// </summary>
		public static void WriteConsoleMessage(string message)
		{
			if (!_silent)
			{
				System.Console.Out.Write(message);
			}
		}
	}
}
