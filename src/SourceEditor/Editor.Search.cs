namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Searching;

    /// <summary>Find and replace, in the whole text or within the active view's selection.</summary>
    internal sealed partial class Editor
    {
        /// <summary>
        /// A result set with the next match from start, or the last one before it when searching up;
        /// with wrap, the search goes on from the other end. Empty when there is no match.
        /// </summary>
        internal ISearchResultSet FindNext(string text, bool matchCase, bool matchWholeWord, bool searchUp, bool regularExpression, bool wildcards, bool inSelection, bool wrap, TextPosition start)
        {
            Regex regex = SearchPattern(text, matchCase, matchWholeWord, regularExpression, wildcards);
            int offset = Snapshot.PositionToOffset(start);
            Match match = searchUp ? Matches(regex, inSelection).LastOrDefault(candidate => candidate.Index + candidate.Length <= offset)
                : Matches(regex, inSelection, offset).FirstOrDefault();
            if (match == null && wrap)
            {
                match = searchUp ? Matches(regex, inSelection).LastOrDefault() : Matches(regex, inSelection).FirstOrDefault();
            }
            SearchResultSet results = new SearchResultSet();
            if (match != null)
            {
                TextSnapshotRange found = new TextSnapshotRange(Snapshot, TextRange.FromSpan(match.Index, match.Length));
                results.Results.Add(new SearchResult(found, found));
            }
            return results;
        }

        /// <summary>Replaces every match as one change, and changes nothing when none; a result per replacement, in the snapshots before and after.</summary>
        internal ISearchResultSet ReplaceAll(string findText, string replaceText, bool matchCase, bool matchWholeWord, bool regularExpression, bool wildcards, bool inSelection)
        {
            CheckWritable();
            List<Match> matches = Matches(SearchPattern(findText, matchCase, matchWholeWord, regularExpression, wildcards), inSelection);
            string[] replacements = matches.Select(match => regularExpression ? match.Result(replaceText) : replaceText).ToArray();
            ITextSnapshot before = Snapshot;
            if (matches.Count > 0)
            {
                Change(null, () =>
                {
                    for (int i = matches.Count - 1; i >= 0; i--)
                    {
                        Replace(matches[i].Index, matches[i].Length, replacements[i]);
                    }
                });
            }
            SearchResultSet results = new SearchResultSet();
            int delta = 0;
            for (int i = 0; i < matches.Count; i++)
            {
                results.Results.Add(new SearchResult(
                    new TextSnapshotRange(before, TextRange.FromSpan(matches[i].Index, matches[i].Length)),
                    new TextSnapshotRange(Snapshot, TextRange.FromSpan(matches[i].Index + delta, replacements[i].Length))));
                delta += replacements[i].Length - matches[i].Length;
            }
            return results;
        }

        /// <summary>The text, plain or a regular expression, with * and ? as wildcards.</summary>
        private static Regex SearchPattern(string text, bool matchCase, bool matchWholeWord, bool regularExpression, bool wildcards)
        {
            string pattern = regularExpression ? text : Regex.Escape(text);
            if (wildcards && !regularExpression)
            {
                pattern = pattern.Replace(@"\*", ".*").Replace(@"\?", ".");
            }
            RegexOptions options = RegexOptions.Multiline | (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            return matchWholeWord ? WholeWord(pattern, options) : new Regex(pattern, options);
        }

        /// <summary>The matches in the text, or in the active view's selection, from the offset on.</summary>
        private List<Match> Matches(Regex regex, bool inSelection, int from = 0)
        {
            List<TextRange> ranges = SelectedRanges(ActiveView);
            int end = inSelection ? ranges.Last().EndOffset : Snapshot.Length;
            List<Match> matches = new List<Match>();
            Match match = regex.Match(Snapshot.GetText(LineTerminator.Newline), Math.Min(Math.Max(from, inSelection ? ranges.First().StartOffset : 0), end));
            for (; match.Success && match.Index + match.Length <= end; match = match.NextMatch())
            {
                matches.Add(match);
            }
            return matches;
        }
    }
}
