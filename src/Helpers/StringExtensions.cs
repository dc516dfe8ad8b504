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

    /// <summary>
    /// The statements of a batch: split at the semicolons outside quoted text, blank ones (after a
    /// closing ';') dropped.
    /// </summary>
    public static string[] SplitStatements(this string sql)
    {
        return System.Text.RegularExpressions.Regex.Split(sql, @";(?=(?:[^']*'[^']*')*[^']*$)").Where(q => !string.IsNullOrWhiteSpace(q)).ToArray();
    }
}
