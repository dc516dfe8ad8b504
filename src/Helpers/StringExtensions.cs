namespace Dashboard.Backend.Helpers;

public static class StringExtensions
{
    /// <summary>
    /// Empty as well as null falls back; whitespace is kept.
    /// </summary>
    public static string Or(this string value, string defaultValue)
    {
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
