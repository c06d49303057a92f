// Stand-in for the third-party editor control's view type: a written replacement, not the control.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>A view of the editor.</summary>
    public interface IEditorView
    {
    }
}
