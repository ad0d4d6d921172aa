/*
 * Code-behind for a XAML view whose only logic is loading its markup when constructed.
 */
namespace Galmeria.Phoenix.GenieViews.PrintTemplateEditor
{
    /// <summary>
    /// Interaction logic for PrintTemplateEditorView.xaml
    /// </summary>
    public partial class PrintTemplateEditorView : Galmeria.Phoenix.CommonUI.PhoenixDialogBase
    {
        public PrintTemplateEditorView()
        {
            // Builds the controls declared in the XAML; without this call the view renders empty.
            this.InitializeComponent();
        }
    }
}
