namespace NationalInstruments.CVI.SourceEditor
{
    using System.Collections.Generic;
    using System.Linq;
    using ActiproSoftware.Text;

    /// <summary>
    /// The completion, prototype, function help and data tooltip sessions: their state only, as no
    /// popup is drawn here. A session opens at the caret of the active view.
    /// </summary>
    internal sealed partial class Editor
    {
        private readonly List<string> prototypeElements = new List<string>();

        internal Session Completion { get; private set; }

        internal Session Prototype { get; private set; }

        internal Session FunctionHelp { get; private set; }

        internal Session DataTooltip { get; private set; }

        internal bool IsAutoCompletionSessionOpen => Completion != null;

        internal bool IsPrototypeSessionOpen => Prototype != null;

        internal bool IsFunctionHelpOpen => FunctionHelp != null;

        /// <summary>When set, changing the active view closes the prototype session.</summary>
        internal bool PrototypeCloseOnLostFocus { get; set; }

        /// <summary>Opens the completion session at the caret, listing the code snippets' names.</summary>
        internal void InsertCodeSnippet()
        {
            Completion = new Session { Position = CaretPosition, Items = Manager.Instance.ResourceManager.CodeSnippets.Keys.ToList() };
        }

        internal void CloseCompletionSession()
        {
            Completion = null;
        }

        internal void AddElementToPrototype(string element)
        {
            prototypeElements.Add(element);
        }

        internal void ClearPrototypeElements()
        {
            prototypeElements.Clear();
        }

        internal void ShowFunctionPrototype()
        {
            Prototype = new Session { Position = CaretPosition, Items = prototypeElements.ToList() };
        }

        /// <summary>Sets the open session's current element and keeps the other values on it.</summary>
        internal void NotifyFunctionPrototypeData(int currentElement, int second, bool option1, bool option2)
        {
            if (Prototype != null)
            {
                Prototype.Current = currentElement;
                Prototype.Values = new object[] { second, option1, option2 };
            }
        }

        internal void CloseFunctionPrototype()
        {
            Prototype = null;
        }

        internal void ShowFunctionHelp(string functionName, bool showDetails, string helpText, int parameterIndex)
        {
            FunctionHelp = new Session { Position = CaretPosition, Items = new List<string> { functionName, helpText }, Current = parameterIndex, Values = new object[] { showDetails } };
        }

        internal void CloseFunctionHelp()
        {
            FunctionHelp = null;
        }

        internal void ShowDataTooltip(string expression, string value, bool editMode, bool option2, bool option3, TextPosition position)
        {
            DataTooltip = new Session { Position = position, Items = new List<string> { expression, value }, Values = new object[] { editMode, option2, option3 } };
        }

        internal bool DataTooltipEditModeOn()
        {
            return DataTooltip != null && (bool) DataTooltip.Values[0];
        }

        internal void CloseDataTooltip()
        {
            DataTooltip = null;
        }

        internal void UpdateAutocompletionSessionPosition()
        {
            if (Completion != null)
            {
                Completion.Position = CaretPosition;
            }
        }

        internal void UpdatePrototypeSessionPosition()
        {
            if (Prototype != null)
            {
                Prototype.Position = CaretPosition;
            }
        }

        private void CloseSessions()
        {
            Completion = Prototype = FunctionHelp = DataTooltip = null;
        }

        /// <summary>An open session: where it is, what it lists, its current item and the other values it was given.</summary>
        internal sealed class Session
        {
            internal TextPosition Position;
            internal List<string> Items;
            internal int Current;
            internal object[] Values;
        }
    }
}
