/*
 * Base for configurators: Link stores one target object, and subclasses then work on it through
 * the Configurable property.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class ViewModelConfiguratorBase<TConfigurable>
    {
        protected TConfigurable Configurable { get; set; }

        public void Link(TConfigurable configurable)
        {
            // Linking again replaces the earlier target.
            this.Configurable = configurable;
        }
    }
}
