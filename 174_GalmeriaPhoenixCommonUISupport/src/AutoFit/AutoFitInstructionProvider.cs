/*
 * Builds the ordered instruction items the auto-fit screens display for a given step.
 * GetInstructions picks a sequence by step: aided steps branch on the session's measurement method
 * (on-ear or test box), and calibration steps branch on whether either side has calibration. Most
 * sequences are lazy iterators, so the managers are queried when the caller enumerates, not when
 * GetInstructions returns. The on-ear sequence includes one item whose label is resolved through
 * MaxSPLLabelResolver, and GetMaxSPLId exposes that item's id.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
	[Export(new System.Type[] { typeof(IAutoFitInstructionProvider) }, IsSingleton = true)]
	public class AutoFitInstructionProvider : IAutoFitInstructionProvider
	{
		private readonly System.Lazy<IAutoFitManager> autoFitManager;

		private readonly System.Lazy<IAutoFitPreferenceManager> preferenceManager;

		private readonly System.Lazy<IFittingSupport> fittingSupport;

		private readonly System.Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

		[ImportingConstructor]
		public AutoFitInstructionProvider(System.Lazy<IAutoFitManager> autoFitManager, System.Lazy<IAutoFitPreferenceManager> preferenceManager, System.Lazy<IFittingSupport> fittingSupport, System.Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
		{
			this.autoFitManager = autoFitManager;
			this.preferenceManager = preferenceManager;
			this.fittingSupport = fittingSupport;
			this.featureToggles = featureToggles;
		}

		// Steps other than Aided and Calibration get an empty list, never null.
		public IEnumerable<UIDataItem> GetInstructions(AutoFitStep autoFitStep)
		{
			switch (autoFitStep)
			{
			case AutoFitStep.Aided:
				return GetAidedInstructions();
			case AutoFitStep.Calibration:
				return GetCalibrationInstructions();
			default:
				return new List<UIDataItem>();
			}
		}

		// This method is not an iterator, so the measurement method is read when GetInstructions
		// is called. The chosen sequence is still built lazily.
		private IEnumerable<UIDataItem> GetAidedInstructions()
		{
			if (autoFitManager.Value.GetMeasurementMethod(fittingSupport.Value.SessionId) == Galmeria.Phoenix.BusinessLogic.MeasurementMethod.OnEar) // the manager's method type (215 IAutoFitManager)
			{
				return GetOnEarInstructions();
			}
			return GetTestBoxInstructions();
		}

		// Because this is an iterator, IsCalibrationAcquired runs when enumeration begins, and it
		// runs again on each new enumeration. With no calibration on either side, a recommendation
		// item comes before the header; otherwise the header uses the calibration-acquired
		// wording. The panes that follow are the same in both cases.
		private IEnumerable<UIDataItem> GetCalibrationInstructions()
		{
			if (!IsCalibrationAcquired())
			{
				yield return new UIDataItem
				{
					Id = "Instructions.Calibration.Recommendation",
					LabelKey = "String.AutoFit.Calibration.Recommendation"
				};
				yield return new Message
				{
					Id = "Instructions.Calibration.Pane1.Header",
					LabelKey = "String.AutoFit.Calibration.Instructions.Pane1.Header",
					Level = 1
				};
			}
			else
			{
				yield return new Message
				{
					Id = "Instructions.Calibration.Pane1.Header",
					LabelKey = "String.AutoFit.Calibration.Instructions.Pane1.Header.CalibrationAcquired",
					Level = 1
				};
			}
			yield return new Message
			{
				Id = "Instructions.Calibration.Pane1.Description1",
				LabelKey = "String.AutoFit.Calibration.Instructions.Pane1.Description1",
				Level = 2
			};
			yield return new Message
			{
				Id = "Instructions.Calibration.Pane1.Description2",
				LabelKey = "String.AutoFit.Calibration.Instructions.Pane1.Description2",
				Level = 2
			};
			yield return new UIDataItem
			{
				Id = "Instructions.Calibration.Pane2",
				LabelKey = "String.AutoFit.Calibration.Instructions.Pane2"
			};
		}

		private IEnumerable<UIDataItem> GetTestBoxInstructions()
		{
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.TestBox.Pane1",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.TestBox.Pane1",
				Level = 1
			};
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.TestBox.Pane2",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.TestBox.Pane2",
				Level = 2
			};
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.TestBox.Pane3",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.TestBox.Pane3",
				Level = 2
			};
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.TestBox.Pane4",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.TestBox.Pane4",
				Level = 2
			};
		}

		private IEnumerable<UIDataItem> GetOnEarInstructions()
		{
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.OnEar.Pane1.Header",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.OnEar.Pane1.Header",
				Level = 1
			};
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.OnEar.Pane1.Description1",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.OnEar.Pane1.Description1",
				Level = 2
			};
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.OnEar.Pane1.Description2",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.OnEar.Pane1.Description2",
				Level = 2
			};
			yield return new Message
			{
				Id = "Instructions.AidedAutomatic.OnEar.Pane1.Description3",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.OnEar.Pane1.Description3",
				Level = 2
			};
			// This item gets no LabelKey; its text comes from MaxSPLLabelResolver. Its Id must
			// stay equal to the string returned by GetMaxSPLId.
			UIDataItem maxSplItem = new UIDataItem
			{
				Id = "Instructions.AidedAutomatic.OnEar.Pane2"
			};
			maxSplItem.SetResourceLabelDelegate(MaxSPLLabelResolver);
			yield return maxSplItem;
			yield return new UIDataItem
			{
				Id = "Instructions.AidedAutomatic.OnEar.Pane3",
				LabelKey = "String.AutoFit.AidedAutomatic.Instructions.OnEar.Pane3"
			};
		}

		// Returns the id of the on-ear item whose label depends on the max SPL. It has to match
		// the Id set in GetOnEarInstructions.
		public string GetMaxSPLId()
		{
			return "Instructions.AidedAutomatic.OnEar.Pane2";
		}

		// The text depends on the session's IceAutomat capability. When it is On, the max SPL
		// preference picks a resource: a preference of N looks up "...Instructions.MaxSPL.N", and
		// that text is inserted into the Format(SPL) template. When it is Off, a fixed string is
		// used. Any other value yields an empty label.
		private string MaxSPLLabelResolver()
		{
			switch (autoFitManager.Value.GetAutoFitCapabilityValue(fittingSupport.Value.SessionId, AutoFitCapability.IceAutomat))
			{
			case AutoFitCapabilityValue.On:
			{
				string format = PhoenixStringExtension.GetString("String.AutoFit.AidedAutomatic.Instructions.OnEar.Pane2.Format(SPL)");
				int maxSPL = preferenceManager.Value.GetMaxSPL();
				string maxSPLText = PhoenixStringExtension.GetString($"String.AutoFit.AidedAutomatic.Instructions.MaxSPL.{maxSPL}");
				return string.Format(format, maxSPLText);
			}
			case AutoFitCapabilityValue.Off:
				return PhoenixStringExtension.GetString("String.AutoFit.AidedAutomatic.Instructions.OnEar.Pane2");
			default:
				return string.Empty;
			}
		}

		// Counts as acquired if either side reports calibration. Only false on both sides counts
		// as not acquired.
		private bool IsCalibrationAcquired()
		{
			Sideable<bool> sideable = autoFitManager.Value.IsCalibrationAcquired(fittingSupport.Value.SessionId);
			return sideable.Left || sideable.Right;
		}
	}
}
