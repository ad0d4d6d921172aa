/*
 * Hosts dialogs in a window that is given a Prism region manager at construction and, once
 * initialized, tracks child modal windows as the overridable property decides.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Prism.Regions;

namespace Galmeria.Phoenix.GenieViews.DialogContainer {
	/// <summary>
	/// Interaktionslogik für DialogHostView.xaml
	/// </summary>
	[Export("DialogHost", typeof(IPhoenixWindow), IsSingleton = false)]
	public partial class DialogHostView : PhoenixWindow {
		[ImportingConstructor]
		public DialogHostView(Lazy<IPhoenixRegionManager> regionManager) {
			InitializeComponent();
			// Keeps a region manager already attached to this window, such as one set during
			// InitializeComponent.
			if(RegionManager.GetRegionManager(this) == null) {
				RegionManager.SetRegionManager(this, regionManager.Value.UnderlyingManager);
			}
		}

		protected override void OnInitialized(EventArgs e) {
			base.OnInitialized(e);
            this.SetTrackChildModalWindows(TrackChildModalWindows);
        }

		protected virtual bool TrackChildModalWindows => true;
	}
}
