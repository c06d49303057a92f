// Stand-in for the third-party text library's search results: a written replacement, not the library.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Searching
{
    public interface ISearchResult
    {
        /// <summary>The match, in the snapshot that was searched.</summary>
        TextSnapshotRange FindSnapshotRange { get; }

        /// <summary>The replacement text, in the snapshot after the replace.</summary>
        TextSnapshotRange ReplaceSnapshotRange { get; }
    }

    public interface ISearchResultSet
    {
        IList<ISearchResult> Results { get; }
    }

    public sealed class SearchResult : ISearchResult
    {
        public SearchResult(TextSnapshotRange findSnapshotRange, TextSnapshotRange replaceSnapshotRange)
        {
            FindSnapshotRange = findSnapshotRange;
            ReplaceSnapshotRange = replaceSnapshotRange;
        }

        public TextSnapshotRange FindSnapshotRange { get; }

        public TextSnapshotRange ReplaceSnapshotRange { get; }
    }

    public sealed class SearchResultSet : ISearchResultSet
    {
        public IList<ISearchResult> Results { get; } = new List<ISearchResult>();
    }
}
