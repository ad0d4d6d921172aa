namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml
{
    /// <summary>
    /// XML namespace of the workflow, function and dataflow definitions and their enumerations.
    /// </summary>
    internal static class XmlNamespace
    {
        public const string XsdEx8 = "http://www.syrora.com/Corona";
    }
}
