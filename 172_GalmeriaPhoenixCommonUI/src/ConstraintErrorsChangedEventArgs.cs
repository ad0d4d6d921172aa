/*
 * Event data that names the property whose error group changed; the constructor always passes a
 * Reset action, whatever the change was.
 */
using System.Collections.Specialized;

namespace Galmeria.Phoenix.CommonUI
{
    public class ConstraintErrorsChangedEventArgs : NotifyCollectionChangedEventArgs
    {
        public ConstraintErrorsChangedEventArgs(string propertyName) :
            base(NotifyCollectionChangedAction.Reset)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }
    }
}
