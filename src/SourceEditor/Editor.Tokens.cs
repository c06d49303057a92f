namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ActiproSoftware.Text;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>The C tokens, by the numeric ids that the host passes.</summary>
    internal enum TokenId
    {
        Identifier,
        Keyword,
        Number,
        String,
        Character,
        Comment,
        Preprocessor,
        OpenParenthesis,
        CloseParenthesis,
        OpenBracket,
        CloseBracket,
        OpenBrace,
        CloseBrace,
        Semicolon,
        Comma,
        Operator,
    }

    /// <summary>
    /// The language, the token reader and outlining. The token cache is filled by the parse-request
    /// dispatcher after each change with real-time checking, or on demand; a change without real-time
    /// checking leaves it as it was until ClearTokenReaderCache.
    /// </summary>
    internal sealed partial class Editor
    {
        private static readonly Regex CTokens = new Regex(
            @"(?<Comment>//[^\n]*|/\*[\s\S]*?(?:\*/|\z))|(?<Preprocessor>(?<=^[ \t]*)#(?:\\\n|[^\n])*)"
            + @"|(?<String>""(?:\\[\s\S]|[^""\\\n])*""?)|(?<Character>'(?:\\[\s\S]|[^'\\\n])*'?)|(?<Number>\.?\d(?:[eEpP][+-]|[\w.])*)|(?<Identifier>[^\W\d]\w*)"
            + @"|(?<OpenParenthesis>\()|(?<CloseParenthesis>\))|(?<OpenBracket>\[)|(?<CloseBracket>])|(?<OpenBrace>\{)|(?<CloseBrace>})|(?<Semicolon>;)|(?<Comma>,)"
            + @"|(?<Operator>->|\+\+|--|<<=?|>>=?|&&|\|\||[-+*/%=<>!&|^]=?|[~?:.])",
            RegexOptions.Multiline);

        private static readonly HashSet<string> CKeywords = new HashSet<string>(
            ("auto break case char const continue default do double else enum extern float for goto if inline int long register restrict "
            + "return short signed sizeof static struct switch typedef union unsigned void volatile while _Bool _Complex").Split(' '));

        private static readonly TokenId[] TokenIds = (TokenId[]) Enum.GetValues(typeof(TokenId));

        /// <summary>The group number of each token id, found once.</summary>
        private static readonly int[] TokenGroups = TokenIds.Select(id => CTokens.GroupNumberFromName(id.ToString())).ToArray();

        /// <summary>Guards the check that a parsed snapshot and its language are current, the store of its tokens, the clearing of the cache and the change of language.</summary>
        private readonly object tokenLock = new object();

        private volatile bool cLanguage;
        private volatile TokenCache tokenCache;
        private int readerOffset;

        /// <summary>The offsets of the '{' of the collapsed outlining nodes.</summary>
        internal HashSet<int> CollapsedNodes { get; } = new HashSet<int>();

        private TokenCache Tokens => tokenCache ?? (tokenCache = Tokenize(Snapshot));

        /// <summary>"C" turns on the C tokenizer; any other name is plain text, with no tokens.</summary>
        internal void SetLanguage(string language)
        {
            lock (tokenLock)
            {
                cLanguage = language == "C";
                tokenCache = null;
            }
        }

        internal void SetTokenReaderPosition(TextPosition position)
        {
            readerOffset = Snapshot.PositionToOffset(position);
        }

        internal void MoveTokenReaderPositionToLineEnd()
        {
            readerOffset = Lines[Snapshot.OffsetToPosition(readerOffset).Line].EndOffset;
        }

        /// <summary>The nearest token with the id after (or before) the reader, which then moves past it; false, and no move, when none.</summary>
        internal bool GetRangeForNextTokenWithId(bool forward, int tokenId, out TextPositionRange range)
        {
            TokenCache cache = Tokens;
            IEnumerable<Token> tokens = cache.Tokens.Where(token => (int) token.Id == tokenId);
            Token found = forward ? tokens.FirstOrDefault(token => token.Start >= readerOffset) : tokens.LastOrDefault(token => token.End <= readerOffset);
            range = default(TextPositionRange);
            if (found == null)
            {
                return false;
            }
            readerOffset = forward ? found.End : found.Start;
            range = new TextSnapshotRange(cache.Snapshot, new TextRange(found.Start, found.End)).PositionRange;
            return true;
        }

        internal void ClearTokenReaderCache()
        {
            tokenCache = null;
        }

        /// <summary>Extends the active view's selection to the smallest (), [] or {} pair around it; false when none.</summary>
        internal bool BalanceBlock()
        {
            EditorView view = ActiveView;
            int start = Math.Min(view.SelectionAnchor, view.Caret);
            int end = Math.Max(view.SelectionAnchor, view.Caret);
            Token[] pair = Pairs(Tokens.Tokens)
                .Where(candidate => candidate[0].Start <= start && candidate[1].End >= end && candidate[1].End - candidate[0].Start > end - start)
                .OrderBy(candidate => candidate[1].End - candidate[0].Start).FirstOrDefault();
            if (pair == null)
            {
                return false;
            }
            view.SelectionAnchor = pair[0].Start;
            view.Caret = pair[1].End;
            view.BlockSelection = false;
            return true;
        }

        /// <summary>The count-th } before the position; (-1, -1) when there are fewer.</summary>
        internal TextPosition GetLastClosedBraceBefore(int line, int character, int count)
        {
            TokenCache cache = Tokens;
            int offset = Snapshot.PositionToOffset(new TextPosition(line, character, false));
            Token brace = cache.Tokens.Where(token => token.Id == TokenId.CloseBrace && token.Start < offset).Reverse().Skip(count - 1).FirstOrDefault();
            return brace == null ? new TextPosition(-1, -1, false) : cache.Snapshot.OffsetToPosition(brace.Start);
        }

        /// <summary>
        /// Expands or collapses the { } node that starts on the line and spans lines, and
        /// with includeNested the nodes nested in it too.
        /// </summary>
        internal void SetOutliningNodeStateForLine(int line, bool expanded, bool includeNested)
        {
            TokenCache cache = Tokens;
            List<Token[]> nodes = Pairs(cache.Tokens).Where(pair => pair[0].Id == TokenId.OpenBrace
                && cache.Snapshot.OffsetToPosition(pair[0].Start).Line != cache.Snapshot.OffsetToPosition(pair[1].Start).Line).ToList();
            Token[] node = nodes.Where(pair => cache.Snapshot.OffsetToPosition(pair[0].Start).Line == line).OrderBy(pair => pair[0].Start).FirstOrDefault();
            if (node == null)
            {
                return;
            }
            foreach (Token[] pair in nodes.Where(pair => pair == node || (includeNested && pair[0].Start > node[0].Start && pair[1].End < node[1].End)))
            {
                if (expanded)
                {
                    CollapsedNodes.Remove(pair[0].Start);
                }
                else
                {
                    CollapsedNodes.Add(pair[0].Start);
                }
            }
        }

        /// <summary>Moves the collapsed nodes' offsets through an edit; a node whose '{' was removed goes.</summary>
        private void MoveCollapsedNodes(int offset, int removed, int inserted)
        {
            List<int> kept = CollapsedNodes.Where(node => node < offset || node >= offset + removed).ToList();
            CollapsedNodes.Clear();
            CollapsedNodes.UnionWith(kept.Select(node => node < offset ? node : node + inserted - removed));
        }

        /// <summary>The matched bracket pairs of the tokens, opening and closing token.</summary>
        private static IEnumerable<Token[]> Pairs(List<Token> tokens)
        {
            Stack<Token> open = new Stack<Token>();
            foreach (Token token in tokens.Where(token => token.Id >= TokenId.OpenParenthesis && token.Id <= TokenId.CloseBrace))
            {
                if ((token.Id - TokenId.OpenParenthesis) % 2 == 0)
                {
                    open.Push(token);
                }
                else if (open.Count > 0 && open.Peek().Id == token.Id - 1)
                {
                    yield return new[] { open.Pop(), token };
                }
            }
        }

        /// <summary>What the parse-request dispatcher runs: it fills the cache if the snapshot and the language it was tokenized in are still current.</summary>
        private void Parse(ITextSnapshot snapshot)
        {
            ParsedSnapshot = snapshot;
            if (snapshot == Snapshot)
            {
                TokenCache tokens = Tokenize(snapshot);
                lock (tokenLock)
                {
                    if (snapshot == Snapshot && tokens.CLanguage == cLanguage)
                    {
                        tokenCache = tokens;
                    }
                }
            }
        }

        private TokenCache Tokenize(ITextSnapshot snapshot)
        {
            List<Token> tokens = new List<Token>();
            bool isC = cLanguage;
            if (isC)
            {
                foreach (Match match in CTokens.Matches(snapshot.GetText(LineTerminator.Newline)))
                {
                    TokenId id = TokenIds[Array.FindIndex(TokenGroups, group => match.Groups[group].Success)];
                    if (id == TokenId.Identifier && CKeywords.Contains(match.Value))
                    {
                        id = TokenId.Keyword;
                    }
                    tokens.Add(new Token { Id = id, Start = match.Index, End = match.Index + match.Length });
                }
            }
            return new TokenCache { Snapshot = snapshot, Tokens = tokens, CLanguage = isC };
        }

        private sealed class Token
        {
            internal TokenId Id;
            internal int Start;
            internal int End;
        }

        private sealed class TokenCache
        {
            internal ITextSnapshot Snapshot;
            internal List<Token> Tokens;
            internal bool CLanguage;
        }
    }
}
