namespace Agent.Utility
{
    public static class Toolkit
    {
        /// <summary>
        /// The text without leading and trailing blanks; null stays null.
        /// </summary>
        public static string Trim(string text)
        {
            return text == null ? null : text.Trim();
        }
    }
}
