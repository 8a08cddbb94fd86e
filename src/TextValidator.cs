using System.Text.RegularExpressions;

public static class TextValidator
{
    /// <summary>
    /// Replaces every match of each bad-words entry's regex with its replacement, entries in
    /// file order.
    /// </summary>
    public static string CleanUpText(string text)
    {
        foreach (BadWord badWord in MasterSettings.instance.badWordsSettings.badWordList)
        {
            text = Regex.Replace(text, badWord.regex, badWord.replace);
        }
        return text;
    }
}
