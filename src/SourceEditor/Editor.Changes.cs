namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using ActiproSoftware.Text;

    /// <summary>
    /// Changes, undo and files. Each edit outside StartTextChange is its own change; an open change
    /// gathers the edits that follow until it is applied as one undo unit and one notification, or
    /// cancelled.
    /// </summary>
    internal sealed partial class Editor
    {
        private readonly Stack<List<TextEdit>> undoUnits = new Stack<List<TextEdit>>();
        private readonly Stack<List<TextEdit>> redoUnits = new Stack<List<TextEdit>>();
        private TextChange openChange;
        private bool mergeMode;
        private bool mergeable;
        private List<TextEdit> mergeUnit;

        /// <summary>The code page that SaveFile writes when no format is named; 0 is the system's.</summary>
        internal int ContentsCodepage { get; set; }

        /// <summary>Set by every applied change; cleared by a save that is not a copy.</summary>
        internal bool IsModified { get; set; }

        /// <summary>The changes applied since StartMergeableTextChangeMode.</summary>
        internal int NumMergeableTextChanges { get; private set; }

        internal void StartTextChange(bool disableRealTimeChecking, bool customUndoUnit, int diffStage, int appliedLocally, TextChangeOffsetDelta offsetDelta, bool forceOffsetDelta)
        {
            openChange = new TextChange
            {
                DisableRealTimeChecking = disableRealTimeChecking,
                CustomUndoUnit = customUndoUnit,
                DiffStage = diffStage,
                AppliedLocally = appliedLocally,
                OffsetDelta = forceOffsetDelta ? offsetDelta : (TextChangeOffsetDelta?) null,
                Markers = Markers.Select(marker => (marker, marker.Line)).ToArray(),
            };
        }

        /// <summary>Reverts the open change's edits and markers and closes it unannounced.</summary>
        internal void CancelTextChange()
        {
            if (openChange != null)
            {
                Revert(openChange);
                openChange = null;
            }
        }

        internal void ApplyTextChange()
        {
            Apply(TakeOpenChange());
        }

        /// <summary>Reverts the open change's edits and markers and applies it empty: announced, with nothing to undo.</summary>
        internal void ApplyEmptyTextChange()
        {
            TextChange change = TakeOpenChange();
            Revert(change);
            change.Edits.Clear();
            change.InvalidCharsReplaced = false;
            Apply(change);
        }

        /// <summary>Counts the changes applied from now; when mergeable they become one undo unit.</summary>
        internal void StartMergeableTextChangeMode(bool mergeable)
        {
            mergeMode = true;
            this.mergeable = mergeable;
            mergeUnit = null;
            NumMergeableTextChanges = 0;
        }

        internal void StopMergeableTextChangeMode()
        {
            mergeMode = false;
            mergeUnit = null;
        }

        internal bool Undo()
        {
            return Move(undoUnits, redoUnits, true);
        }

        internal bool Redo()
        {
            return Move(redoUnits, undoUnits, false);
        }

        internal bool CanUndo()
        {
            return undoUnits.Count > 0;
        }

        internal bool CanRedo()
        {
            return redoUnits.Count > 0;
        }

        internal void ClearUndoHistory()
        {
            undoUnits.Clear();
            redoUnits.Clear();
            mergeUnit = null;
        }

        /// <summary>Writes the text with \r\n in the named encoding, or in ContentsCodepage's when none is named.</summary>
        internal void SaveFile(string fileName, string fileFormat, bool asCopy)
        {
            Encoding encoding = fileFormat.Length > 0 ? Encoding.GetEncoding(fileFormat)
                : ContentsCodepage != 0 ? Encoding.GetEncoding(ContentsCodepage) : Encoding.Default;
            File.WriteAllText(fileName, GetText(), encoding);
            if (!asCopy)
            {
                IsModified = false;
            }
        }

        /// <summary>The edits that action makes, as one change of that type; within an open change, part of it.</summary>
        private void Change(ITextChangeType type, Action edits)
        {
            if (openChange != null)
            {
                edits();
                return;
            }
            openChange = new TextChange { Type = type };
            edits();
            ApplyTextChange();
        }

        private TextChange TakeOpenChange()
        {
            TextChange change = openChange ?? throw new InvalidOperationException("No text change is open.");
            openChange = null;
            return change;
        }

        /// <summary>Files the change's edits for undo, then announces it.</summary>
        private void Apply(TextChange change)
        {
            bool merging = mergeMode && mergeable && !change.CustomUndoUnit;
            if (change.Edits.Count > 0)
            {
                if (merging && mergeUnit != null)
                {
                    mergeUnit.AddRange(change.Edits);
                }
                else
                {
                    undoUnits.Push(change.Edits);
                    mergeUnit = merging ? change.Edits : null;
                }
                redoUnits.Clear();
            }
            if (mergeMode)
            {
                NumMergeableTextChanges++;
            }
            invalidCharsReplaced = change.InvalidCharsReplaced;
            Announce(change.Type, change.DiffStage, change.AppliedLocally, !change.DisableRealTimeChecking);
        }

        /// <summary>Refused, as every edit is, on a read-only editor.</summary>
        private bool Move(Stack<List<TextEdit>> from, Stack<List<TextEdit>> to, bool undo)
        {
            if (from.Count == 0 || ReadOnly)
            {
                return false;
            }
            List<TextEdit> unit = from.Pop();
            if (undo)
            {
                Revert(unit);
            }
            else
            {
                foreach (TextEdit edit in unit)
                {
                    ReplaceText(edit.Offset, edit.Removed.Length, edit.Inserted);
                }
            }
            to.Push(unit);
            mergeUnit = null;
            Announce(null, 0, 0, true);
            return true;
        }

        /// <summary>Reverts an open change's edits and puts the markers back as they were when it started.</summary>
        private void Revert(TextChange change)
        {
            Revert(change.Edits);
            Markers.Clear();
            foreach ((LineMarker marker, int line) in change.Markers)
            {
                marker.Line = line;
                Markers.Add(marker);
            }
        }

        private void Revert(List<TextEdit> edits)
        {
            for (int i = edits.Count - 1; i >= 0; i--)
            {
                ReplaceText(edits[i].Offset, edits[i].Inserted.Length, edits[i].Removed);
            }
        }

        /// <summary>Tells the view, its handlers and, with real-time checking, the parse-request dispatcher.</summary>
        private void Announce(ITextChangeType type, int diffStage, int appliedLocally, bool realTimeChecking)
        {
            IsModified = true;
            if (Handlers != null)
            {
                Handlers.OnTextChanged(type, diffStage, appliedLocally);
            }
            if (visual != null)
            {
                ShowText();
            }
            if (realTimeChecking)
            {
                lock (tokenLock)
                {
                    tokenCache = null;
                }
                ITextSnapshot snapshot = Snapshot;
                Manager.Instance.RequestParse(() => Parse(snapshot));
            }
        }

        /// <summary>One replacement in the document, with what it removed and inserted.</summary>
        private sealed class TextEdit
        {
            internal int Offset;
            internal string Removed;
            internal string Inserted;
        }

        private sealed class TextChange
        {
            internal readonly List<TextEdit> Edits = new List<TextEdit>();
            internal ITextChangeType Type;
            internal bool DisableRealTimeChecking;
            internal bool CustomUndoUnit;
            internal int DiffStage;
            internal int AppliedLocally;
            internal TextChangeOffsetDelta? OffsetDelta;
            internal bool InvalidCharsReplaced;
            internal (LineMarker Marker, int Line)[] Markers;
        }
    }
}
