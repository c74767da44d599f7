/*
 * Runs the built DirClean program end to end as a child process through dotnet, optionally feeding
 * standard input and capturing standard output. Each test builds a throwaway folder tree under the
 * temp directory with Tree and runs the program with options such as -i, -r, -c, -d, -p, -e and
 * -s. It then checks the printed text, the tab-indented folder lines that Listed picks out, and
 * which folders and files still exist. The unreadable-name case calls libc's rename, so it needs a
 * platform where libc resolves.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace DirClean.Tests
{
	// Controller keeps its state in static fields, so each test runs the built program as a child process.
	public class JobTests
	{
		private static string RunIn(string workingDir, string input, params string[] args)
		{
			// Arguments go through ArgumentList, so a path containing spaces reaches the program
			// as one argument.
			var info = new ProcessStartInfo("dotnet") { WorkingDirectory = workingDir, RedirectStandardInput = true, RedirectStandardOutput = true };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "DirClean.dll"));
			foreach (string arg in args)
			{
				info.ArgumentList.Add(arg);
			}
			using var process = Process.Start(info);
			if (input != null)
			{
				process.StandardInput.Write(input);
				// Closing standard input ends the stream, so a prompt that reads past the supplied
				// characters gets end of input instead of blocking until the timeout.
				process.StandardInput.Close();
			}
			// Output is read asynchronously before waiting, because a child that fills the
			// redirected pipe would block on its write and never exit.
			var output = process.StandardOutput.ReadToEndAsync();
			// Waits at most 30000 milliseconds, then kills a still-running child before the
			// assertion fails, so a hung run doesn't outlive the test.
			bool exited = process.WaitForExit(30000);
			if (!exited)
			{
				process.Kill();
			}
			Assert.True(exited, "DirClean waited for input");
			return output.Result;
		}

		/// <summary>
		/// An empty input closes standard input at once, so Run never answers a prompt.
		/// </summary>
		private static string Run(params string[] args) => RunIn(Path.GetTempPath(), "", args);

		// A fresh folder holding the given folders and files (a name with a '.' in its last part is a file).
		private static string Tree(params string[] paths)
		{
			// The "N" Guid format gives 32 hex digits with no hyphens, so every call makes a new
			// root folder.
			string root = Path.Combine(Path.GetTempPath(), "dirclean-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(root);
			foreach (string path in paths)
			{
				string full = Path.Combine(root, path);
				// For example, "d/file.txt" has a dot, so d is created and a one-character file
				// written, while "b/c" has none, so both folders are made.
				if (Path.GetFileName(path).Contains('.'))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(full));
					File.WriteAllText(full, "x");
				}
				else
				{
					Directory.CreateDirectory(full);
				}
			}
			return root;
		}

		/// <summary>
		/// Here a, b and b/c have no file at any depth, while d and e/f lead to files.
		/// </summary>
		private static string Sample() => Tree("a", "b/c", "d/file.txt", "e/f/file.txt");

		[DllImport("libc")]
		private static extern int rename(byte[] from, byte[] to);

		// Renames a folder to a Latin-1 name ending in 0xE9, which .NET can't read back by the name it gives it.
		private static void RenameToLatin1(string from, string to) =>
			Assert.Equal(0, rename(Encoding.UTF8.GetBytes(from + "\0"), Encoding.UTF8.GetBytes(to).Concat(new byte[] { 0xE9, 0 }).ToArray()));

		// The folders that a -c run lists, one a line.
		private static string[] Listed(string output) =>
			output.Split('\n').Where(line => line.StartsWith("\t")).Select(line => line.Trim()).ToArray();

		[Fact]
		public void HelpIsPrintedWithNoArgumentsAndWithH()
		{
			Assert.Contains("DirClean v1.0.1", Run());
			Assert.Contains("DirClean v1.0.1", Run("-h"));
		}

		[Fact]
		public void ListsOnlyFoldersWithNoFileBelowAndDeletesNothing()
		{
			string dir = Sample();
			string output = Run("-i", dir, "-r", "-c");
			Assert.Contains("The following directories are empty...", output);
			Assert.Contains("Press enter to quit...", output);
			// Sorting ordinally removes any dependence on scan order.
			Assert.Equal(new[] { "a", "b", "b/c" }.Select(p => Path.Combine(dir, p)), Listed(output).OrderBy(p => p, StringComparer.Ordinal));
			Assert.True(Directory.Exists(Path.Combine(dir, "a")) && Directory.Exists(Path.Combine(dir, "b/c")));

			// A folder whose subfolder can't be scanned is not taken as empty.
			dir = Tree("p/q/file.txt");
			RenameToLatin1(Path.Combine(dir, "p/q"), Path.Combine(dir, "p/caf"));
			Assert.Equal(new[] { "None found!" }, Listed(Run("-i", dir, "-r", "-c")));
		}

		[Fact]
		public void RelativeStartFolderListsOnlyTheEmptyFolder()
		{
			string parent = Tree("t/a", "t/e/f/file.txt");
			// The relative "t" is resolved against the working folder, and only t/a is listed
			// because t/e/f holds a file.
			Assert.Equal(new[] { Path.Combine(parent, "t/a") }, Listed(RunIn(parent, "", "-i", "t", "-r", "-c")));
		}

		[Fact]
		public void StartFolderAloneIsListedOnlyWhenEmpty()
		{
			Assert.Equal(new[] { "None found!" }, Listed(Run("-i", Sample(), "-c")));
			string empty = Tree();
			// Without -r, an empty root is listed itself, while Sample's root has files below it.
			Assert.Equal(new[] { empty }, Listed(Run("-i", empty, "-c")));
		}

		[Fact]
		public void DeletesExactlyTheEmptyFoldersAndKeepsEveryFile()
		{
			string dir = Sample();
			Run("-i", dir, "-r", "-d");
			// Deleting b also removes b/c, while the folders on the path to files survive.
			Assert.False(Directory.Exists(Path.Combine(dir, "a")) || Directory.Exists(Path.Combine(dir, "b")));
			Assert.True(File.Exists(Path.Combine(dir, "d/file.txt")) && File.Exists(Path.Combine(dir, "e/f/file.txt")));

			dir = Sample();
			string output = Run("-i", dir, "-r", "-d", "-c");
			Assert.Contains(Path.Combine(dir, "a") + " DELETED", output);
			Assert.Contains(Path.Combine(dir, "b") + " DELETED", output);
			Assert.False(Directory.Exists(Path.Combine(dir, "a")) || Directory.Exists(Path.Combine(dir, "b")));
		}

		[Fact]
		public void ConfirmEachDeleteDeletesOnYAndKeepsOnN()
		{
			string dir = Tree("a", "b", "d/file.txt");
			// The input "yn" answers yes to the first prompt and no to the second.
			string output = RunIn(Path.GetTempPath(), "yn", "-i", dir, "-r", "-p", "-d");
			string a = Path.Combine(dir, "a"), b = Path.Combine(dir, "b");
			// The folders are asked about in the order they were found.
			bool aFirst = output.IndexOf(a + " Sure (y/n)? ") < output.IndexOf(b + " Sure (y/n)? ");
			string yes = aFirst ? a : b, no = aFirst ? b : a;
			Assert.Contains(yes + " Sure (y/n)?  DELETED", output);
			// A declined folder's prompt line ends in a bare newline, with no DELETED.
			Assert.Contains(no + " Sure (y/n)? \n", output);
			Assert.False(Directory.Exists(yes));
			Assert.True(Directory.Exists(no) && File.Exists(Path.Combine(dir, "d/file.txt")));
		}

		[Fact]
		public void FolderWithOnlyHiddenFilesCountsAsEmptyOnlyWithE()
		{
			// Tree makes ".hidden" a file because its name contains a dot.
			string dir = Tree("h/.hidden", "v/file.txt");
			Assert.Equal(new[] { Path.Combine(dir, "h") }, Listed(Run("-i", dir, "-r", "-c", "-e")));
			Assert.Equal(new[] { "None found!" }, Listed(Run("-i", dir, "-r", "-c")));
		}

		[Fact]
		public void SilentPrintsNothingAsksNothingAndStillDeletes()
		{
			string dir = Sample();
			// A null input leaves standard input open, so any prompt would hang until the timeout
			// and fail the exited assertion.
			Assert.Equal("", RunIn(Path.GetTempPath(), null, "-i", dir, "-r", "-c", "-d", "-s"));
			Assert.False(Directory.Exists(Path.Combine(dir, "a")) || Directory.Exists(Path.Combine(dir, "b")));
			Assert.True(File.Exists(Path.Combine(dir, "d/file.txt")));
		}

		[Fact]
		public void ArgumentMistakesAreReported()
		{
			string missing = Path.Combine(Path.GetTempPath(), "dirclean-missing-" + Guid.NewGuid().ToString("N"));
			Assert.Contains(missing + " is not a valid path!", Run("-i", missing));
			Assert.Contains("Invalid option: -x not recognised.", Run("-x"));
			Assert.Contains("-i requires a value.", Run("-i"));
		}
	}
}
