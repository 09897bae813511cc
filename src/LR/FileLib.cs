namespace LR.IO
{
	using System.IO;

	public class FileLib
	{
		// A byte-order mark is honoured, UTF-8 otherwise.
		public static StreamReader OpenTextFileForRead(string path)
		{
			return new StreamReader(path);
		}
	}
}
