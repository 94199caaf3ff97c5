using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BelnoZo.Presentation.WPF.UserControls
{
    /// <summary>
    /// Text box that offers known entries while typing (written for the build from FolderLink and PrideRia, its
    /// callers: the tree has none). An entry matches when its display name or one of its key words starts with
    /// the text after the last ',' or ';'; picking it replaces that text.
    /// </summary>
    public class AutoCompleteTextBox : TextBox
    {
        private readonly Dictionary<string, string[]> _dicEntries = new Dictionary<string, string[]>();
        private readonly ListBox _lbxSuggestions = new ListBox();
        private readonly Popup _popSuggestions;

        public AutoCompleteTextBox()
        {
            _popSuggestions = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false, Child = _lbxSuggestions };
            _lbxSuggestions.MouseUp += (sender, e) => Pick();
            _lbxSuggestions.KeyDown += (sender, e) => { if (e.Key == Key.Enter) Pick(); };
            TextChanged += (sender, e) => Suggest();
        }

        public void AddItem(string pDisplayName, string[] pKeyWords)
        {
            _dicEntries[pDisplayName] = pKeyWords ?? new string[0];
        }

        public void RemoveItem(string pDisplayName)
        {
            _dicEntries.Remove(pDisplayName);
        }

        public void ClearList()
        {
            _dicEntries.Clear();
        }

        private string CurrentWord => Text.Substring(Text.LastIndexOfAny(new[] { ',', ';' }) + 1).TrimStart();

        private void Suggest()
        {
            string strWord = CurrentWord;
            List<string> lstMatches = strWord.Length == 0 ? new List<string>() : _dicEntries
                .Where(e => new[] { e.Key }.Concat(e.Value).Any(k => k != null && k.StartsWith(strWord, StringComparison.CurrentCultureIgnoreCase)))
                .Select(e => e.Key).ToList();
            _lbxSuggestions.ItemsSource = lstMatches;
            _popSuggestions.IsOpen = lstMatches.Count > 0;
        }

        private void Pick()
        {
            if (!(_lbxSuggestions.SelectedItem is string strPicked))
                return;
            Text = Text.Substring(0, Text.Length - CurrentWord.Length) + strPicked;
            CaretIndex = Text.Length;
            _popSuggestions.IsOpen = false;
            Focus();
        }
    }
}
