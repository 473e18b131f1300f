// Plain stand-in for the StringLeakTest helper library: StringBuilder.ConcatFormat appends the
// formatted text (the library does it without garbage; here String.Format does the work).
using System.Text;

namespace StringLeakTest
{
	public static class StringBuilderExtensions
	{
		public static StringBuilder ConcatFormat(this StringBuilder builder, string format, params object[] args)
		{
			return builder.AppendFormat(format, args);
		}
	}
}
