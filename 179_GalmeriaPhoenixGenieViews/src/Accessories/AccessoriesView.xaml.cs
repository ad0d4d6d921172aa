/*
 * Code-behind whose constructor builds the view's XAML-defined elements on construction.
 */
using System.CodeDom.Compiler;

namespace Galmeria.Phoenix.GenieViews.Accessories
{
    public partial class AccessoriesView
    {
        public AccessoriesView()
        {
            this.InitializeComponent();
        }
    }
}
