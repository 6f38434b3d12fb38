/*
 * String helpers: IsEmpty treats null and "" alike, and NotNull replaces only null with the given
 * default.
 */
namespace Braranex.SDK
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string NotNull(this string value, string defaultValue)
        {
            return value ?? defaultValue;
        }
    }
}
