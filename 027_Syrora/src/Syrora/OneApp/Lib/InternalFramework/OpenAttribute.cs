/*
 * Declares a marker attribute, usable once per class and not inherited.
 */
namespace Syrora.OneApp.Lib.InternalFramework
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class OpenAttribute : Attribute { }
}
