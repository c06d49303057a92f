namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// The one manager: makes and forgets editors, keeps the host's messages, the preferences and the
    /// resource manager, and runs the parse-request dispatcher, a background worker that tokenizes
    /// each editor's new snapshots.
    /// </summary>
    internal sealed class Manager
    {
        internal static readonly Manager Instance = new Manager();

        private readonly List<Editor> editors = new List<Editor>();
        private readonly BlockingCollection<Action> parseRequests = new BlockingCollection<Action>();
        private readonly Thread parseWorker;

        private Manager()
        {
            parseWorker = new Thread(() =>
            {
                foreach (Action request in parseRequests.GetConsumingEnumerable())
                {
                    request();
                }
            });
            parseWorker.IsBackground = true;
            parseWorker.Start();
        }

        internal IReadOnlyList<string> Messages { get; private set; } = new List<string>();

        internal Preferences Preferences { get; } = new Preferences();

        internal ResourceManager ResourceManager { get; } = new ResourceManager();

        internal Editor CreateEditor()
        {
            Editor editor = new Editor();
            lock (editors)
            {
                editors.Add(editor);
            }
            return editor;
        }

        internal Editor[] Editors
        {
            get
            {
                lock (editors)
                {
                    return editors.ToArray();
                }
            }
        }

        /// <summary>Closes the editor's sessions and view and forgets it.</summary>
        internal void DestroyEditor(Editor editor)
        {
            lock (editors)
            {
                editors.Remove(editor);
            }
            editor.Close();
        }

        internal void InitializeMessages(List<string> messages)
        {
            Messages = messages;
        }

        /// <summary>Queues a parse request; false once the dispatcher is disposed.</summary>
        internal bool RequestParse(Action request)
        {
            lock (parseRequests)
            {
                if (parseRequests.IsAddingCompleted)
                {
                    return false;
                }
                parseRequests.Add(request);
                return true;
            }
        }

        /// <summary>Lets the worker finish the requests already queued, then stops it.</summary>
        internal void DisposeParseRequestsDispatcher()
        {
            lock (parseRequests)
            {
                parseRequests.CompleteAdding();
            }
            parseWorker.Join();
        }
    }
}
