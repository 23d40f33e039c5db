/*
 * Adds Truncate: strings longer than max are cut and "..." is appended, so "abcdef".Truncate(3)
 * gives "abc...".
 */
namespace VelraTor.Consumidor
{
	public static class StringExtensions
	{
		public static string Truncate(this string text, int max)
		{
			if (text.Length <= max)
			{
				return text;
			}

			return text.Substring(0, max) + "...";
		}
	}
}
