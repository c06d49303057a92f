using System;
using System.Windows.Interop;
using System.Windows.Media;

/// <summary>
/// Hosts an editor view's visual in a child window of the native parent window. WPF: compiled, not
/// run under Mono. The window is kept as an IDisposable, so that the type loads there and the view
/// roots can be read.
/// </summary>
internal sealed class ViewHost : IDisposable
{
    private const int WS_CHILD = 0x40000000;
    private const int WS_VISIBLE = 0x10000000;
    private IDisposable source;

    internal unsafe ViewHost(NativeView* parent, Visual visual, int viewIndex)
    {
        HwndSourceParameters parameters = new HwndSourceParameters("SourceEditorView" + viewIndex);
        parameters.ParentWindow = new IntPtr(parent);
        parameters.WindowStyle = WS_CHILD | WS_VISIBLE;
        HwndSource window = new HwndSource(parameters);
        window.RootVisual = visual;
        source = window;
    }

    internal int GetNativeView()
    {
        return ((HwndSource) source).Handle.ToInt32();
    }

    public void Dispose()
    {
        if (source != null)
        {
            source.Dispose();
            source = null;
        }
    }
}
