using System.Threading.Tasks;

namespace Syrora.SoundStudio.UI.Infrastructure
{
    /// <summary>
    /// A view model told when it is shown and when it goes, and asked whether it may go.
    /// </summary>
    public abstract class LifetimeAwareViewModel : ViewModel
    {
        public bool IsOpen { get; set; }

        public virtual void OnOpen()
        {
            IsOpen = true;
        }

        public virtual void OnClose()
        {
            IsOpen = false;
        }

        public virtual Task<bool> CanClose()
        {
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// A view model shown in the side pane.
    /// </summary>
    public abstract class PaneViewModel : LifetimeAwareViewModel
    {
    }
}
