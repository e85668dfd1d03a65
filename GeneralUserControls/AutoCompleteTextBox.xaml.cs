/*
 * Keeps the entries passed to AddItem and, on each change of the typed text, narrows them to those
 * with a keyword containing the text, ignoring case, opening the suggestion popup only when some
 * match. Choosing a suggestion writes its DisplayName into the box, closes the popup and raises
 * EHSelectedChange with that entry. The _insertText flag is set around each write the control
 * makes to the text itself, so that write does not run the filter again and reopen the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace GeneralUserControls
{
    /// <summary>
    /// Text box that suggests the entries containing the typed text; choosing one raises EHSelectedChange
    /// </summary>
    public partial class AutoCompleteTextBox : UserControl
    {
        public event EventHandler<AutoCompleteEntry> EHSelectedChange;

        private readonly List<AutoCompleteEntry> _entries = new List<AutoCompleteEntry>();
        /// <summary>
        /// True only while the control sets the text itself; TextChanged then returns before
        /// filtering.
        /// </summary>
        private bool _insertText;

        public AutoCompleteTextBox()
        {
            InitializeComponent();
        }

        public void AddItem(AutoCompleteEntry entry)
        {
            this._entries.Add(entry);
        }

        public void ClearList()
        {
            this._entries.Clear();
            this.ppSuggestions.IsOpen = false;
        }

        public void ClearSelectedInTextBox()
        {
            this._insertText = true;
            this.txtbxInput.Text = string.Empty;
            this._insertText = false;
            this.ppSuggestions.IsOpen = false;
        }

        private void txtbxInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this._insertText) return;
            string typed = this.txtbxInput.Text;
            List<AutoCompleteEntry> found = new List<AutoCompleteEntry>();
            // Empty text keeps the empty list, so the popup closes instead of showing every entry;
            // typing "am" would match an entry with the keyword "Amsterdam".
            if (typed.Length > 0)
                found = this._entries.Where(entry => entry.KeywordStrings.Any(k => k.IndexOf(typed, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            this.lstbxSuggestions.ItemsSource = found;
            this.ppSuggestions.IsOpen = found.Count > 0;
        }

        private void lstbxSuggestions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the selection is cleared; then nothing is written or raised.
            AutoCompleteEntry entry = this.lstbxSuggestions.SelectedItem as AutoCompleteEntry;
            if (entry == null) return;
            this._insertText = true;
            this.txtbxInput.Text = entry.DisplayName;
            this._insertText = false;
            this.ppSuggestions.IsOpen = false;
            if (this.EHSelectedChange != null)
                this.EHSelectedChange(this, entry);
        }
    }
}
