/*
 * Keeps an expanded/collapsed flag for the audio player panel and publishes an
 * AudioPlayerPanelStateChangedEvent for each change it makes. Three registered commands pass
 * through the base Invoke at Normal dispatcher priority into the public Expand, Collapse and
 * Toggle methods, and all three end in UpdateState. A sound manager status event that reports
 * Playing also expands the panel, but it calls ExpandAudioPlayerPanel directly on the publishing
 * thread.
 */
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
	[Export(new[] { typeof(IAudioPlayerPanelController), typeof(IPhoenixModule) }, IsSingleton = true)]
	public class AudioPlayerPanelController : Module, IAudioPlayerPanelController
	{
		[ImportingConstructor]
		public AudioPlayerPanelController(IModuleSupport moduleSupport)
			: base(moduleSupport)
		{
		}

		// Each command's can-execute always returns true, so command availability never depends on
		// the panel state.
		public override void Initialize()
		{
			var expandAudioPlayerPanel = new PhoenixCommand(_ => this.ExecuteExpandAudioPlayerPanel(), _ => true) { Id = "ExpandAudioPlayerPanel" };
			var collapseAudioPlayerPanel = new PhoenixCommand(_ => this.ExecuteCollapseAudioPlayerPanel(), _ => true) { Id = "CollapseAudioPlayerPanel" };
			var toggleAudioPlayerPanel = new PhoenixCommand(_ => this.ExecuteToggleAudioPlayerPanel(), _ => true) { Id = "ToggleAudioPlayerPanel" };

			RegisterCommand(expandAudioPlayerPanel);
			RegisterCommand(collapseAudioPlayerPanel);
			RegisterCommand(toggleAudioPlayerPanel);

			SubscribeToEvent<SoundManagerStatusChangedEvent>(this.OnSoundManagerStateChanged, EventThread.SynchronousSameThread);
		}

		public bool IsAudioPlayerPanelExpanded { get; private set; }

		public void ExpandAudioPlayerPanel()
		{
			// Publishes only on a real change, so repeated Playing events or expand commands raise
			// no duplicate notifications.
			if (!this.IsAudioPlayerPanelExpanded)
			{
				this.UpdateState(true);
			}
		}

		public void CollapseAudioPlayerPanel()
		{
			if (this.IsAudioPlayerPanelExpanded)
			{
				this.UpdateState(false);
			}
		}

		// Unlike Expand and Collapse, this always publishes, since the flag flips on every call.
		public void ToggleAudioPlayerPanel()
		{
			var newValue = !this.IsAudioPlayerPanelExpanded;

			this.UpdateState(newValue);
		}

		void OnSoundManagerStateChanged(SoundManagerStatusChangedEvent e)
		{
			if (e.Status.PlaybackStatus == SoundPlaybackStatus.Playing)
			{
				this.ExpandAudioPlayerPanel();
			}
		}

		void ExecuteExpandAudioPlayerPanel()
		{
			this.Invoke(this.ExpandAudioPlayerPanel, DispatcherPriority.Normal);
		}

		void ExecuteCollapseAudioPlayerPanel()
		{
			this.Invoke(this.CollapseAudioPlayerPanel, DispatcherPriority.Normal);
		}

		void ExecuteToggleAudioPlayerPanel()
		{
			this.Invoke(this.ToggleAudioPlayerPanel, DispatcherPriority.Normal);
		}

		void UpdateState(bool expand)
		{
			// The flag is set before publishing because the event copies
			// IsAudioPlayerPanelExpanded when it is built.
			this.IsAudioPlayerPanelExpanded = expand;
			this.NotifyAudioPlayerPanelStateChanged();
		}

		void NotifyAudioPlayerPanelStateChanged()
		{
			this.PublishEvent(new AudioPlayerPanelStateChangedEvent { IsAudioPlayerPanelExpanded = this.IsAudioPlayerPanelExpanded });
		}
	}
}
