namespace GeneralUserControls
{
    /// <summary>
    /// A suggestion of the AutoCompleteTextBox: the text shown, the key it stands for and
    /// the words it is found by (the text itself when none are given)
    /// </summary>
    public class AutoCompleteEntry
    {
        /// <summary>
        /// A null keyword array becomes the display name alone. An empty array is kept, and such an
        /// entry is never suggested.
        /// </summary>
        public AutoCompleteEntry(string displayName, int indexKey, string[] keywordStrings)
        {
            this.DisplayName = displayName;
            this.IndexKey = indexKey;
            this.KeywordStrings = keywordStrings ?? new string[] { displayName };
        }

        public string DisplayName { get; private set; }
        public int IndexKey { get; private set; }
        public string[] KeywordStrings { get; private set; }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
