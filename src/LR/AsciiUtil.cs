namespace LR.Text
{
	using System;

	public class AsciiUtil
	{
		// The names of the ASCII characters 0 to 32, in code order; TAB stands for HT.
		private static readonly string[] m_names = (
			"NUL SOH STX ETX EOT ENQ ACK BEL BS TAB LF VT FF CR SO SI " +
			"DLE DC1 DC2 DC3 DC4 NAK SYN ETB CAN EM SUB ESC FS GS RS US SPACE").Split(' ');

		public static char ParseCharFromString(string s, char fallback)
		{
			if(s.Length == 1)
				return s[0];
			int code = Array.IndexOf(m_names, s.ToUpperInvariant());
			return code < 0 ? fallback : (char)code;
		}
	}
}
