// Stand-in for WPF's System.Windows.Markup.XamlParseException (PresentationFramework) for the plain net10.0 builds: the exception a XAML
// resource that cannot be read raises (172's appearance managers skip such a resource package).
namespace System.Windows.Markup
{
    public class XamlParseException : SystemException
    {
        public XamlParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
