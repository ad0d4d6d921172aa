using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// The queue context of an office call: the first argument that is an office id or a text.
    /// </summary>
    public class OfficeContextResolver : IQueueContextResolver
    {
        public string ResolveContext(object[] arguments)
        {
            return arguments?
                .Where(argument => argument is string || argument?.GetType().BaseType?.IsGenericType == true
                    && argument.GetType().BaseType.GetGenericTypeDefinition() == typeof(OfficeIdBase<>))
                .Select(argument => argument.ToString())
                .FirstOrDefault();
        }
    }
}
