/*
 * Declares an empty internal class in this namespace, with no members or behavior.
 */
namespace Shell.NET.Paste
{
	class NamespaceDoc
	{
	}
}
