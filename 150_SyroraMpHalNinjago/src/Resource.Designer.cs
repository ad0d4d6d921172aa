namespace Syrora.MpHal.Ninjago
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resource
    {
        private static System.Resources.ResourceManager? resourceMan;

        private static System.Globalization.CultureInfo? resourceCulture;

        internal Resource()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan is null)
                {
                    var manager = new System.Resources.ResourceManager("Syrora.MpHal.Ninjago.Resource", System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(Resource)).Assembly);
                    resourceMan = manager;
                }

                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo? Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ErrorIdContract
        {
            get { return ResourceManager.GetString("ErrorIdContract", resourceCulture)!; }
        }
    }
}
