/*
 * Runs the built program as a separate process and checks its standard output, standard error and
 * exit code. Each test instance works in a new temporary folder that holds a.txt with two lines
 * and b.txt with four. The last test calls AsciiUtil directly instead.
 */
namespace Shell.NET.Paste.Tests
{
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using LR.Text;
	using Xunit;

	public class PasteTests
	{
		private string m_dir = Directory.CreateTempSubdirectory().FullName;

		public PasteTests()
		{
			File.WriteAllText(Path.Combine(m_dir, "a.txt"), "a1\na2\n");
			File.WriteAllText(Path.Combine(m_dir, "b.txt"), "b1\nb2\nb3\nb4\n");
		}

		// Runs the built program in the temporary folder.
		(string output, string error, int code) Run(params string[] args)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { WorkingDirectory = m_dir,
				RedirectStandardOutput = true, RedirectStandardError = true };
			// The program is started by passing the location of the assembly that contains App to
			// dotnet.
			info.ArgumentList.Add(typeof(App).Assembly.Location);
			foreach(string arg in args)
				info.ArgumentList.Add(arg);
			using(Process p = Process.Start(info))
			{
				string output = p.StandardOutput.ReadToEnd(), error = p.StandardError.ReadToEnd();
				p.WaitForExit();
				// Carriage returns are removed so expected text can use "\n" alone.
				return (output.Replace("\r", ""), error, p.ExitCode);
			}
		}

		[Fact]
		public void PastesSideBySideWithEmptyFieldsForShorterFiles()
		{
			// a.txt runs out after two rows, so later rows start with an empty field, as in
			// "\tb3".
			Assert.Equal(("a1\tb1\na2\tb2\n\tb3\n\tb4\n", "", 0), Run("a.txt", "b.txt"));
		}

		[Fact]
		public void SeparatorAndAppend()
		{
			Assert.Equal("a1,b1\na2,b2\n,b3\n,b4\n", Run("-d", ",", "a.txt", "b.txt").output);
			Assert.Equal("a1b1\na2b2\nb3\nb4\n", Run("-a", "a.txt", "b.txt").output);
		}

		[Fact]
		public void ConsecutiveLinesAsFields()
		{
			// With +2, two consecutive lines of each file become fields: b1 b2 a1 a2. In the
			// second row a.txt is exhausted, so two empty fields follow b3 b4.
			Assert.Equal("b1\tb2\ta1\ta2\nb3\tb4\t\t\n", Run("+2", "b.txt", "a.txt").output);
		}

		[Fact]
		public void OutputFileAppendsUnlessOverwrite()
		{
			string	path = Path.Combine(m_dir, "out.txt");
			Run("-o", "out.txt", "-e", "utf-16", "a.txt");
			Run("-o", "out.txt", "-e", "utf-16", "a.txt");
			// Two runs append to one file, and the UTF-16 byte-order mark FF FE appears once at
			// its start.
			Assert.Equal(new byte[] { 0xFF, 0xFE, (byte)'a', 0 }, File.ReadAllBytes(path)[..4]);
			Assert.Equal("a1\na2\na1\na2\n", File.ReadAllText(path, Encoding.Unicode));
			// With -w the file is overwritten, and nothing goes to standard output.
			Assert.Equal(("", "", 0), Run("-w", "-o", "out.txt", "-d", ";", "a.txt", "a.txt"));
			Assert.Equal("a1;a1\na2;a2\n", File.ReadAllText(path));
		}

		/// <summary>
		/// The cases are: no arguments at all, the unknown option -x, and -d with no parameter
		/// after it.
		/// </summary>
		[Theory]
		[InlineData]
		[InlineData("-x", "a.txt")]
		[InlineData("a.txt", "-d")]
		public void UsageOnMissingFileUnknownOptionOrMissingParameter(params string[] args)
		{
			var (output, _, code) = Run(args);
			Assert.StartsWith("usage: Paste [options] filepattern+\n", output);
			Assert.Contains("  -d sep     --field-sep  field separator character (default: TAB)", output);
			Assert.EndsWith("including default, ascii, utf-7, utf-8, and utf-16.\n", output);
			Assert.NotEqual(0, code);
		}

		[Fact]
		public void ErrorsAreReportedWithNonZeroExit()
		{
			var (output, error, code) = Run("-e", "nosuch", "a.txt");
			Assert.StartsWith("Invalid encoding type nosuch: ", error);
			Assert.Equal(("", 1), (output, code));
			(output, error, code) = Run("a.txt", "missing.txt");
			Assert.Contains("missing.txt", error);
			Assert.Equal(("", 1), (output, code));
			// "+x" is accepted by the parser as option '+' with value "x". Only the exit code is
			// checked.
			Assert.Equal(1, Run("+x", "a.txt").code);
		}

		[Fact]
		public void LongOptionForms()
		{
			// --lines=2 groups lines like +2, and --append joins fields with no separator.
			Assert.Equal("a1a2b1b2\nb3b4\n", Run("--append", "--lines=2", "a.txt", "b.txt").output);
			// Without '=', --field-sep takes the next argument as its value.
			Assert.Equal("a1,a1\na2,a2\n", Run("--field-sep", ",", "a.txt", "a.txt").output);
		}

		[Fact]
		public void ParseCharFromString()
		{
			Assert.Equal(',', AsciiUtil.ParseCharFromString(",", '?'));
			// Names are matched without regard to case, so "space" gives ' '.
			Assert.Equal(' ', AsciiUtil.ParseCharFromString("space", '?'));
			Assert.Equal('\t', AsciiUtil.ParseCharFromString("TAB", '?'));
			Assert.Equal('\0', AsciiUtil.ParseCharFromString("Nul", '?'));
			// An empty string and an unknown name both return the fallback.
			Assert.Equal('?', AsciiUtil.ParseCharFromString("", '?'));
			Assert.Equal('?', AsciiUtil.ParseCharFromString("nosuch", '?'));
		}
	}
}
