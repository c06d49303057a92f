using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NationalInstruments.CVI.SourceEditor;
using Xunit;

public unsafe class SessionTests
{
    [Fact]
    public void PreferencesConvertOnReadAndStylesGoBackToTheirDefaultColour()
    {
        GCHandle root = GCHandle.Alloc(Manager.Instance.Preferences);
        int* handle = stackalloc int[] { 0, (int) (IntPtr) root };
        PreferencesHandle* preferences = (PreferencesHandle*) handle;
        fixed (char* tab = "TabSize", wrap = "Wrap", zoom = "Zoom", size = "Size", three = "3", unset = "Unset", style = "Keyword", font = "Mono")
        {
            int number, rounded;
            double real;
            bool flag;
            Module1.SetEditorPreference(preferences, tab, 4);
            Module1.SetEditorPreference(preferences, wrap, true);
            Module1.SetEditorPreference(preferences, zoom, 1.75);
            Module1.SetEditorPreference(preferences, size, three);
            Module1.GetEditorPreference(preferences, tab, &real);
            Module1.GetEditorPreference(preferences, wrap, &number);
            Module1.GetEditorPreference(preferences, unset, &flag);
            Module1.GetEditorPreference(preferences, zoom, &rounded);
            Assert.Equal((4.0, 1, false, 2), (real, number, flag, rounded));
            Module1.GetEditorPreference(preferences, size, &number);
            Assert.Equal(3, number);
            Module1.SetPrintingPreference(preferences, wrap, true);
            Assert.Equal(true, Manager.Instance.Preferences.PrintingPreferences["Wrap"]);

            Module1.SetHighlightingStyleForeground(preferences, style, 0x112233, false);
            Module1.SetHighlightingStyleForeground(preferences, style, 0x445566, true);
            Module1.SetHighlightingStyleBackground(preferences, style, 0x445566, false);
            Module1.SetHighlightingStyleBorderColor(preferences, style, 7, false);
            Module1.SetHighlightingStyleFontFamilyName(preferences, style, font);
            Module1.SetHighlightingStyleFontSize(preferences, style, 11);
        }
        Preferences.HighlightingStyle keyword = Manager.Instance.Preferences.HighlightingStyles["Keyword"];
        Assert.Equal((null, 0x445566, 7, "Mono", 11), (keyword.Foreground, keyword.Background, keyword.BorderColor, keyword.FontFamilyName, keyword.FontSize));
        root.Free();
    }

    [Fact]
    public void SessionsOpenAtTheCaretAndAViewChangeClosesThePrototype()
    {
        using NativeEditor editor = new NativeEditor("ab\ncd");
        bool open;
        Position position = new Position();
        NativeEditor.Call("int a", (p, n) => Module1.AddElementToPrototype(editor.Handle, p));
        Module1.ClearPrototypeElements(editor.Handle);
        NativeEditor.Call("int b", (p, n) => Module1.AddElementToPrototype(editor.Handle, p));
        Module1.ShowFunctionPrototype(editor.Handle);
        Module1.NotifyFunctionPrototypeData(editor.Handle, 1, 0, false, true);
        editor.Select(0, 2, 0, 2);
        Module1.UpdatePrototypeSessionPosition(editor.Handle);
        Editor.Session prototype = editor.Editor.Prototype;
        Assert.Equal("int b 1 2", prototype.Items.Single() + " " + prototype.Current + " " + prototype.Position.Character);
        Module1.SetPrototypeCloseOnLostFocus(editor.Handle, true);
        Module1.SetActiveView(editor.Handle, ViewPlacement.Top);
        Module1.IsPrototypeSessionOpen(editor.Handle, &open);
        Assert.True(open);
        Module1.SetActiveView(editor.Handle, ViewPlacement.Bottom);
        Module1.IsPrototypeSessionOpen(editor.Handle, &open);
        Assert.False(open);

        Module1.InsertCodeSnippet(editor.Handle);
        Module1.UpdateAutocompletionSessionPosition(editor.Handle);
        fixed (char* name = "f", help = "int f(int)")
        {
            Module1.ShowFunctionHelp(editor.Handle, name, true, help, 0);
            Module1.ShowDataTooltip(editor.Handle, name, help, true, false, false, &position);
        }
        Module1.DataTooltipEditModeOn(editor.Handle, &open);
        Assert.True(open && editor.Editor.IsAutoCompletionSessionOpen && editor.Editor.IsFunctionHelpOpen);
        Module1.CloseCompletionSession(editor.Handle);
        Module1.CloseFunctionHelp(editor.Handle);
        Module1.CloseDataTooltip(editor.Handle);
        Module1.IsAutoCompletionSessionOpen(editor.Handle, &open);
        Module1.IsFunctionHelpOpen(editor.Handle, &open);
        Assert.False(open || editor.Editor.IsAutoCompletionSessionOpen || editor.Editor.DataTooltip != null);
    }

    [Fact]
    public void SnippetsComeFromFoldersStringsAndResourcesAndImagesAreCopied()
    {
        ResourceManager resources = Manager.Instance.ResourceManager;
        GCHandle root = GCHandle.Alloc(resources);
        int* handle = stackalloc int[] { 0, (int) (IntPtr) root };
        ResourceManagerHandle* manager = (ResourceManagerHandle*) handle;
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        File.WriteAllText(Path.Combine(folder, "loop.c"), "for (;;);");
        fixed (char* path = folder, first = "first\nbody", second = "second\r\nx")
        {
            Module1.AddCodeSnippetFolder(manager, path);
            Module1.SetCodeSnippets(manager, &first, 1);
            Module1.SetCodeSnippets(manager, &second, 1);
        }
        Assert.Equal("loop=for (;;); second=x", string.Join(" ", resources.CodeSnippets.Select(s => s.Key + "=" + s.Value)));
        Module1.LoadCodeSnippetFolderFromResources(manager);
        Assert.Equal(new[] { "for", "if", "loop", "second", "while" }, resources.CodeSnippets.Keys.OrderBy(k => k));
        Module1.ResetCodeSnippets(manager);
        Assert.Empty(resources.CodeSnippets);

        byte* image = (byte*) Module1.AllocateMemory(16);
        for (int i = 0; i < 16; i++)
        {
            image[i] = (byte) i;
        }
        fixed (char* name = "icon")
        {
            Module1.SetImageResource(manager, name, 2, 2, 32, image);
        }
        Module1.FreeMemory(image);
        Assert.Equal(Enumerable.Range(0, 16).Select(i => (byte) i), resources.Images["icon"]);
        root.Free();
        Directory.Delete(folder, true);
    }
}
