namespace Shell.NET.Paste
{
	using System;
	using System.IO;
	using System.Text;
	using LR.App;
	using LR.IO;
	using LR.Text;

	public class App : CmdLineApp
	{
		[STAThread]
		static void Main(string[] args)
		{
			CmdLineApp app = new App();
			// The value returned by Enter becomes the process exit code.
			Environment.Exit(app.Enter(args));
		}

		private bool m_optAppend;
		private char m_optFieldSeparator = '\t';
		private bool m_optAppendOutput = true;
		private int m_optLines;
		private string m_sOutput = string.Empty;
		private Encoding m_dstEncoding = Encoding.UTF8;


		// constructor(s) --------------------------------

		protected App() : base()
		{
			AddCmdLineOption(
				"append",				// long option name
				'a',					// short option name (case-sensitive)
				false,					// option has or does not have parameter
				false,					// option required or optional
				"false",				// option default value
				 "-a", 					// usage of option
				"append lines without " +
					"fields separator");// description
		
			AddCmdLineOption(
				"field-sep",			// long option name
				'd',					// short option name (case-sensitive)
				true,					// option has or does not have parameter
				false,					// option required or optional
				"TAB",					// option default value
				 "-d sep", 				// usage of option
				"field separator character");
		
			AddCmdLineOption(
				"encoding",				// long option name
				'e',					// short option name (case-sensitive)
				true,					// option has or does not have parameter
				false,					// option required or optional
				"ascii",				// option default value
				 "-e type", 			// usage of option
				"encoding type of the output.");
		
			AddCmdLineOption(
				"output",			// long option name
				'o',					// short option name (case-sensitive)
				true,					// option has or does not have parameter
				false,					// option required or optional
				"",						// option default value
				 "-o file", 			// usage of option
				"output file.");
		
			AddCmdLineOption(
				"overwrite",			// long option name
				'w',					// short option name (case-sensitive)
				false,					// option has or does not have parameter
				false,					// option required or optional
				"",						// option default value
				 "-w", 					// usage of option
				"overwrite output file.");
		
			AddCmdLineOption(
				"lines",			// long option name
				'+',					// short option name (case-sensitive)
				true,					// option has or does not have parameter
				false,					// option required or optional
				"0",					// option default value
				 "+number", 			// usage of option
				"number of consecutive lines to treat as fields.");
		
		}

		protected override string[] UsageLines
		{
			get
			{
				return new string[]
  				{
					"usage: Paste [options] filepattern+" 
				};
			}
		}

		protected override string[]	UsageLinesAfter
		{
			get
			{
				return new string[]
				{
					"Notes:",
					"------",
					" * stdout is assumed when the -o option is missing.",
					"",
					" * The output encoding type can be any of the .NET supported encoding,",
					"   including default, ascii, utf-7, utf-8, and utf-16."
				};
			}
		}

		protected override bool AdjustCmdLineOptions()
		{
			if(!base.AdjustCmdLineOptions())
				return false;
		
			m_optAppend = IsOptionSet('a');
			m_optAppendOutput = !IsOptionSet('w');
			m_optFieldSeparator = AsciiUtil.ParseCharFromString(
				GetOption('d'),
				'\t');

			m_sOutput = GetOption('o').Trim();
			// Any count below 2, including zero and negatives, becomes 1. For example, +3 with two
			// files puts six fields on each output line. A non-numeric value makes int.Parse
			// throw.
			if( (m_optLines = int.Parse(GetOption('+'))) < 2 )
				m_optLines = 1;

			try
			{
				// The name is lowercased before lookup, and "default" selects Encoding.Default.
				string	encType = GetOption('e').ToLower();
				if(encType == "default")
					m_dstEncoding = Encoding.Default;
				else
					m_dstEncoding = Encoding.GetEncoding(encType);
			}
			catch (Exception e)
			{
				Fatal(e, "Invalid encoding type {0}", GetOption('e'));
			}

			// At least one file argument is required.
			if(m_opttail == null || m_opttail.Length < 1)
				return false;
		
			return true;
		}

		protected override int Main()
		{
			// Every file is opened before anything is written. The readers opened so far are
			// closed even when a later one fails to open or the paste throws.
			StreamReader[]	readers = new StreamReader[m_opttail.Length];
			try
			{
				for(int i = 0 ; i < readers.Length ; i++)
					readers[i] = FileLib.OpenTextFileForRead(m_opttail[i]);

				Paste(readers);
			}
			finally
			{
				foreach(StreamReader reader in readers)
					if(reader != null)
						reader.Close();
			}

			return 0;
		}

		void Paste(StreamReader[] readers)
		{
			// An empty output path means the console, and the chosen encoding then goes unused.
			if(m_sOutput == string.Empty)
				Paste(readers, StdOut);
			else
			{
				using(StreamWriter writer = new StreamWriter(
						  m_sOutput, m_optAppendOutput, m_dstEncoding))
				{
					Paste(readers, writer);
				}
			}
		}

		void Paste(StreamReader[] readers, TextWriter writer)
		{
			// Each pass builds one output row. It stops only when no reader returned a line, so
			// shorter files add empty fields until the longest one ends.
			while(true)
			{
				string	s = "";
				bool	gotAnything = false;
				for(int j = 0 ; j < readers.Length ; j++)
				{
					for(int k = 0 ; k < m_optLines ; k++)
					{
						string	line = readers[j].ReadLine();
						if(line == null)
							line = "";
						else
							gotAnything = true;

						// A separator goes before every field but the row's first, empty ones
						// too. With -a, fields are joined directly.
						if(!m_optAppend && (j > 0 || k > 0))
							s += m_optFieldSeparator;
						s += line;
					}
				}
		
				if(!gotAnything)
					return;

				writer.WriteLine("{0}", s);
			}
		}
	}
}
