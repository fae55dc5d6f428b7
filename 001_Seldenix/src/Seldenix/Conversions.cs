/*
 * Parses text to an Int32, giving zero when parsing fails.
 */
namespace Seldenix
{
	public class Conversions
	{
		public static int String_to_Int32_or_zero(string text)
		{
			int value;
			return int.TryParse(text, out value) ? value : 0;
		}
	}
}
