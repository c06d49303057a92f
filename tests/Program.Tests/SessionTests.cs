/*
 * Drives preferences, editor sessions and the resource manager through the native entry points.
 * Preferences and the resource manager are reached through handles made by Rooted and swapped in
 * by a Reset call. Each test reads its results back on Manager.Instance.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;
using static NativeEditor;

public unsafe class SessionTests
{
    [Fact]
    public void PreferencesConvertOnReadAndStylesGoBackToTheirDefaultColour()
    {
        void* holder = Rooted(Manager.Instance.Preferences);
        PreferencesHandle* preferences = (PreferencesHandle*) Rooted(Manager.Instance.Preferences);
        // Reset makes holder point at the second root, and the Release call at the end takes the
        // same holder.
        ResetPreferencesHandle((PreferencesHandlePtr*) &holder, preferences);
        Assert.True(holder == preferences);
        fixed (char* tab = "TabSize", wrap = "Wrap", unset = "Unset", style = "Keyword", font = "Mono")
        {
            double real;
            bool flag;
            SetEditorPreference(preferences, tab, 4);
            GetEditorPreference(preferences, tab, &real);
            GetEditorPreference(preferences, unset, &flag);
            // TabSize set as 4 reads back as the double 4.0, and a name never set reads as false.
            Assert.Equal((4.0, false), (real, flag));
            SetPrintingPreference(preferences, wrap, true);
            Assert.Equal(true, Manager.Instance.Preferences.PrintingPreferences["Wrap"]);

            SetHighlightingStyleForeground(preferences, style, 0x112233, false);
            // Setting the foreground again with the flag true leaves it null, back at its default.
            // The background and border keep the values set with false.
            SetHighlightingStyleForeground(preferences, style, 0x445566, true);
            SetHighlightingStyleBackground(preferences, style, 0x445566, false);
            SetHighlightingStyleBorderColor(preferences, style, 7, false);
            SetHighlightingStyleFontFamilyName(preferences, style, font);
            SetHighlightingStyleFontSize(preferences, style, 11);
        }
        Preferences.HighlightingStyle keyword = Manager.Instance.Preferences.HighlightingStyles["Keyword"];
        Assert.Equal((null, 0x445566, 7, "Mono", 11), (keyword.Foreground, keyword.Background, keyword.BorderColor, keyword.FontFamilyName, keyword.FontSize));
        ReleasePreferencesHandle((PreferencesHandlePtr*) &holder);
    }

    [Fact]
    public void SessionsOpenAtTheCaretAndAViewChangeClosesThePrototype()
    {
        using NativeEditor editor = new NativeEditor("ab\ncd");
        bool open;
        Position position = new Position();
        Call("int a", (p, n) => AddElementToPrototype(editor, p));
        ClearPrototypeElements(editor);
        Call("int b", (p, n) => AddElementToPrototype(editor, p));
        ShowFunctionPrototype(editor);
        NotifyFunctionPrototypeData(editor, 1, 0, false, true);
        editor.Select(0, 2, 0, 2);
        // After ClearPrototypeElements only "int b" is left, and Current reads 1 after the notify
        // call. Moving the caret to 0:2 and updating moves the session to character 2.
        UpdatePrototypeSessionPosition(editor);
        Editor.Session prototype = editor.Editor.Prototype;
        Assert.Equal("int b 1 2", prototype.Items.Single() + " " + prototype.Current + " " + prototype.Position.Character);
        SetPrototypeCloseOnLostFocus(editor, true);
        // With close-on-lost-focus set, activating the top view keeps the prototype open, and
        // switching to the bottom view closes it.
        SetActiveView(editor, ViewPlacement.Top);
        IsPrototypeSessionOpen(editor, &open);
        Assert.True(open);
        SetActiveView(editor, ViewPlacement.Bottom);
        IsPrototypeSessionOpen(editor, &open);
        Assert.False(open);

        InsertCodeSnippet(editor);
        UpdateAutocompletionSessionPosition(editor);
        fixed (char* name = "f", help = "int f(int)")
        {
            ShowFunctionHelp(editor, name, true, help, 0);
            ShowDataTooltip(editor, name, help, true, false, false, &position);
        }
        // DataTooltipEditModeOn writes true here, while the completion and function-help sessions
        // are also open.
        DataTooltipEditModeOn(editor, &open);
        Assert.True(open && editor.Editor.IsAutoCompletionSessionOpen && editor.Editor.IsFunctionHelpOpen);
        CloseCompletionSession(editor);
        CloseFunctionHelp(editor);
        CloseDataTooltip(editor);
        IsAutoCompletionSessionOpen(editor, &open);
        // Both queries write into open, so the assertion checks the function-help answer together
        // with the editor's own flags.
        IsFunctionHelpOpen(editor, &open);
        Assert.False(open || editor.Editor.IsAutoCompletionSessionOpen || editor.Editor.DataTooltip != null);
    }

    [Fact]
    public void SnippetsComeFromFoldersStringsAndResourcesAndImagesAreCopied()
    {
        ResourceManager resources = Manager.Instance.ResourceManager;
        void* holder = Rooted(resources);
        ResourceManagerHandle* manager = (ResourceManagerHandle*) Rooted(resources);
        ResetResourceManagerHandle((ResourceManagerHandlePtr*) &holder, manager);
        Assert.True(holder == manager);
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        // A folder snippet takes its name from the file name without its extension, and its text
        // from the file.
        File.WriteAllText(Path.Combine(folder, "loop.c"), "for (;;);");
        fixed (char* path = folder, first = "first\nbody", second = "second\r\nx")
        {
            AddCodeSnippetFolder(manager, path);
            SetCodeSnippets(manager, &first, 1);
            // Each string's first line is the name and the rest is the body, split on \n or \r\n.
            // The second SetCodeSnippets call replaces "first" while the folder's "loop" stays.
            SetCodeSnippets(manager, &second, 1);
        }
        Assert.Equal("loop=for (;;); second=x", string.Join(" ", resources.CodeSnippets.Select(s => s.Key + "=" + s.Value)));
        // Loading from resources adds "for", "if" and "while" to the snippets already there.
        LoadCodeSnippetFolderFromResources(manager);
        Assert.Equal(new[] { "for", "if", "loop", "second", "while" }, resources.CodeSnippets.Keys.OrderBy(k => k));
        ResetCodeSnippets(manager);
        Assert.Empty(resources.CodeSnippets);

        byte* image = (byte*) AllocateMemory(16);
        for (int i = 0; i < 16; i++)
        {
            image[i] = (byte) i;
        }
        fixed (char* name = "icon")
        {
            // A 2 × 2 image at 32 bits is 16 bytes, and they are copied, since the source is freed
            // before the check.
            SetImageResource(manager, name, 2, 2, 32, image);
        }
        FreeMemory(image);
        Assert.Equal(Enumerable.Range(0, 16).Select(i => (byte) i), resources.Images["icon"]);
        ReleaseResourceManagerHandle((ResourceManagerHandlePtr*) &holder);
        // The temporary folder is removed after the handle is released.
        Directory.Delete(folder, true);
    }
}
