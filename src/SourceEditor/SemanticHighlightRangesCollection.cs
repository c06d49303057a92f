namespace NationalInstruments.CVI.SourceEditor
{
    using System.Collections.Generic;
    using ActiproSoftware.Text;

    /// <summary>Semantic highlight ranges by line.</summary>
    internal sealed class SemanticHighlightRangesCollection : Dictionary<int, List<TextRange>>
    {
    }
}
