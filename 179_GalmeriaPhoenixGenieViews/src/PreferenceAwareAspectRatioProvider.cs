/*
 * Gives the generic preference-aware base the preference paths and the sets of GraphType values it
 * uses to classify graphs. It is exported as a singleton, both as the default IAspectRatioProvider
 * and under the "PreferenceAware" contract name. The sets are built once per instance by property
 * initializers.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews
{
	[Export(new[] { typeof(IAspectRatioProvider) }, IsSingleton = true)]
	[Export("PreferenceAware", new[] { typeof(IAspectRatioProvider) }, IsSingleton = true)]
	internal class PreferenceAwareAspectRatioProvider : PreferenceAwareAspectRatioProviderBase<GraphType>
	{
		protected override PreferencePath IsoGraphViewPreferencePath { get; } = GraphPreferencePaths.IsoGraphViewFormatPath;
		protected override PreferencePath AudiogramFormatPreferencePath { get; } = GraphPreferencePaths.AudiogramFormatPreferencePath;
		protected override HashSet<GraphType> AudiologicalGraphTypes { get; } = new HashSet<GraphType> { GraphType.AudiologicalView };

		// Unlike the floating fitting provider's IEC list, this set also holds Speechmapping and
		// ClfsGraph.
		protected override HashSet<GraphType> IECGraphTypes { get; } = new HashSet<GraphType>
		{
			GraphType.InsertionGain,
			GraphType.SPLogram,
			GraphType.CouplerGain,
			GraphType.CouplerOutput,
			GraphType.InSituOutput,
			GraphType.AutoFitCalibration,
			GraphType.AutoFitUnaidedMeasurement,
			GraphType.HeadGain,
			GraphType.FLogram,
			GraphType.HeadOutput,
			GraphType.SkullGain,
			GraphType.SkullOutput,
			GraphType.Speechmapping,
			GraphType.ClfsGraph
		};

		// These four input-versus-output types are the same ones the floating fitting provider
		// maps to Square.
		protected override HashSet<GraphType> IOGraphTypes { get; } = new HashSet<GraphType>
		{
			GraphType.CouplerInputOutput,
			GraphType.InSituInputOutput,
			GraphType.HeadInputOutput,
			GraphType.SkullInputOutput
		};

		[ImportingConstructor]
		public PreferenceAwareAspectRatioProvider(Lazy<IPreferenceManager> preferenceManager, 
			Lazy<IEventAggregator> eventAggregator) : base(preferenceManager, eventAggregator)
		{}
	}
}
