/*
 * Reports the name of the current UI culture, falling back to en-US when the culture's string form
 * is empty, as it is for the invariant culture. The value is read on each access.
 */
using System.Globalization;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    [Export(typeof(IUICultureProvider), IsSingleton = true)]
    public class UICultureProvider : IUICultureProvider
    {
        [ImportingConstructor]
        public UICultureProvider()
        {
        }

        public string Name
        {
            get
            {
                return GetCultureCode().Name;
            }
        }

        private static CultureInfo GetCultureCode()
        {
            if (!string.IsNullOrEmpty(CultureInfo.CurrentUICulture.ToString()))
            {
                return CultureInfo.CurrentUICulture;
            }
            return CultureInfo.CreateSpecificCulture("en-us");
        }
    }
}
