/*
 * Gives console programs a shared option parser. A derived class registers options with
 * AddCmdLineOption, then calls Enter, which parses the arguments, checks the required options and
 * runs the derived Main. If parsing or that check fails, Enter prints the usage text and returns
 * 1. An exception is written to standard error and also returns 1.
 */
namespace LR.App
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	public abstract class CmdLineApp
	{
		class Option
		{
			public string LongName, DefaultValue, Usage, Description;
			public char ShortName;
			public bool HasParam, Required;
			public string Value;	// null until the option is given
		}

		private List<Option> m_options = new List<Option>();
		/// <summary>
		/// Non-option arguments in command-line order, set only after a successful parse.
		/// </summary>
		protected string[] m_opttail;

		protected CmdLineApp()
		{
		}

		protected TextWriter StdOut
		{
			get { return Console.Out; }
		}

		protected virtual string[] UsageLines
		{
			get { return new string[0]; }
		}

		protected virtual string[] UsageLinesAfter
		{
			get { return new string[0]; }
		}

		protected abstract int Main();

		protected void AddCmdLineOption(string longName, char shortName, bool hasParam,
			bool required, string defaultValue, string usage, string description)
		{
			Option o = new Option();
			o.LongName = longName;
			o.ShortName = shortName;
			o.HasParam = hasParam;
			o.Required = required;
			o.DefaultValue = defaultValue;
			o.Usage = usage;
			o.Description = description;
			m_options.Add(o);
		}

		protected bool IsOptionSet(char shortName)
		{
			return m_options.Find(o => o.ShortName == shortName).Value != null;
		}

		protected string GetOption(char shortName)
		{
			Option o = m_options.Find(x => x.ShortName == shortName);
			return o.Value ?? o.DefaultValue;
		}

		protected virtual bool AdjustCmdLineOptions()
		{
			return m_options.TrueForAll(o => !o.Required || o.Value != null);
		}

		protected void Fatal(Exception e, string format, params object[] args)
		{
			Console.Error.WriteLine("{0}: {1}", string.Format(format, args), e.Message);
			Environment.Exit(1);
		}

		public int Enter(string[] args)
		{
			try
			{
				if(ParseCmdLine(args) && AdjustCmdLineOptions())
					return Main();
			}
			catch(Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}

			foreach(string s in UsageLines)
				StdOut.WriteLine(s);
			foreach(Option o in m_options)
				StdOut.WriteLine("  {0,-10} --{1,-10} {2} (default: {3})",
					o.Usage, o.LongName, o.Description, o.DefaultValue);
			foreach(string s in UsageLinesAfter)
				StdOut.WriteLine(s);
			return 1;
		}

		// Returns false on an unknown option or a missing parameter.
		bool ParseCmdLine(string[] args)
		{
			List<string> tail = new List<string>();
			for(int i = 0 ; i < args.Length ; i++)
			{
				string	arg = args[i];
				string	value = null;
				Option	o;
				if(arg.StartsWith("--"))
				{
					// --name or --name=value
					string[] parts = arg.Substring(2).Split('=', 2);
					o = m_options.Find(x => x.LongName == parts[0]);
					// Split stops at the first '=', so "--sep=a=b" gets the value "a=b".
					if(parts.Length > 1)
						value = parts[1];
				}
				else if(arg.Length > 1 && (arg[0] == '-' || arg[0] == '+'))
				{
					// -x, or +N: the option named '+' whose value follows it
					int	skip = arg[0] == '+' ? 1 : 2;
					// For "+2" skip is 1, so the option is '+' with value "2"; "-d," gives option
					// 'd' with value ",". Text after the letter becomes the value even for options
					// without a parameter.
					o = m_options.Find(x => x.ShortName == arg[skip - 1]);
					if(arg.Length > skip)
						value = arg.Substring(skip);
				}
				else
				{
					// A lone "-" also lands here, because of the length check above.
					tail.Add(arg);
					continue;
				}

				if(o == null)
					return false;
				if(o.HasParam && value == null)
				{
					if(++i == args.Length)
						return false;
					value = args[i];
				}
				// An option without a parameter gets "" so its non-null Value marks it as given.
				o.Value = value ?? "";
			}
			m_opttail = tail.ToArray();
			return true;
		}
	}
}
