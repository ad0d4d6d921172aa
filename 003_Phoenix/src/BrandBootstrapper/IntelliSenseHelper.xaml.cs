using Phoenix.Mvvm;
using System.Windows;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for IntelliSenseHelper.xaml
    /// </summary>
    public partial class IntelliSenseHelper : Application
    {
    }
}
