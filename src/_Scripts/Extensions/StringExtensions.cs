/// <summary>
/// Flags a string as soon as a dollar sign or an opening brace appears anywhere in it.
/// </summary>
public static class Extensions
{
    public static bool IsLocalizedString(this string str)
    {
        return str.Contains("$");
    }

    public static bool IsInterpolatedString(this string str)
    {
        return str.Contains("{");
    }
}
