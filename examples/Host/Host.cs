// The example host: does the native host's part and no more. It lays out a native editor handle,
// loads the file named on its command line into the editor and prints what the bridge gives back.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal static class Host
{
    private static unsafe int Main(string[] args)
    {
        ManagerInterface* manager;
        Module1.GetManagerInstance(&manager);

        // [0] vtable slot, [4] editor root, [12] view root: each root a GCHandle's value.
        byte* editorHandle = (byte*) Module1.AllocateMemory(16);
        *(int*) editorHandle = 0;
        *(int*) (editorHandle + 4) = (int) (IntPtr) GCHandle.Alloc(Module1.CreateEditor((ManagerHandle*) manager));
        *(int*) (editorHandle + 12) = (int) (IntPtr) GCHandle.Alloc(null);
        SourceEditorHandle* editor = (SourceEditorHandle*) editorHandle;

        fixed (char* text = File.ReadAllText(args[0]))
        {
            Module1.SetText(editor, text);
        }
        int lines;
        Module1.GetNumLines(editor, &lines);
        Console.WriteLine("lines: " + lines);
        for (int line = 0; line < lines; line++)
        {
            char* lineText;
            Module1.GetLineText(editor, &lineText, line);
            Console.WriteLine((line + 1).ToString().PadLeft(4) + "  " + new string(lineText));
            Module1.FreeNativeString(editor, lineText);
        }

        SnapshotInterface* snapshot;
        char* snapshotText;
        Module1.GetCurrentSnapshot(editor, &snapshot);
        Module1.GetText((SnapshotHandle*) snapshot, &snapshotText);
        Console.WriteLine("snapshot text:");
        Console.Write(new string(snapshotText));
        Module1.FreeText((SnapshotHandle*) snapshot, snapshotText);
        Module1.FreeSnapshotRoot((SnapshotRoot*) ((byte*) snapshot + 4));
        Module1.FreeMemorySized(snapshot, 8);

        Module1.DestroyEditor((ManagerHandle*) manager, Module1.GetEditor((EditorRoot*) (editorHandle + 4)));
        Module1.FreeEditorRoot((EditorRoot*) (editorHandle + 4));
        Module1.FreeViewRoot((ViewRoot*) (editorHandle + 12));
        Module1.FreeMemorySized(editorHandle, 16);
        return 0;
    }
}
