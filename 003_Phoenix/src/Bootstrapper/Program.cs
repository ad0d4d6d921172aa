using System.Windows;
using System.Xml.Serialization;
using WixToolset.BootstrapperApplicationApi;

namespace Phoenix.Bootstrapper
{
    class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static int Main()
        {
            // Main always returns Success, whatever happens inside Run.
            ManagedBootstrapperApplication.Run(new FittingBA());
            return (int)ErrorCode.Success;
        }
    }
}
