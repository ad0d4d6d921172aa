using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <summary>
  /// Data Provider of audiograms.
  /// </summary>
  [Export(typeof(IAudiogramDataProvider), IsSingleton = false)]
  public class AudiogramDataProvider : IAudiogramDataProvider
  {
    #region Public Delegates/Enums

    /// <summary>
    ///   Delegate for IAudiogramDataProvider factory
    /// </summary>
    [ImportingFactory]
    public delegate IAudiogramDataProvider Factory();

    #endregion

    #region Fields

    /// <summary>
    /// See <see cref="IOfficeClientManager"/>.
    /// </summary>
    private readonly Lazy<IOfficeClientManager> officeClientManager;

    /// <summary>
    /// See <see cref="IClinicalDataManager"/>.
    /// </summary>
    private readonly Lazy<IClinicalDataManager> clientDataManager;

    /// <summary>
    /// Instance of <see cref="IFittingSupport"/>.
    /// </summary>
    private readonly Lazy<IFittingSupport> fittingSupport;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AudiogramDataProvider"/> class.
    /// </summary>
    /// <param name="officeClientManager">E.g., Office ClientManager instance.</param>
    /// <param name="clientDataManager">E.g., ClientDataManager instance.</param>
    /// <param name="fittingSupport">E.g., fittingSupport instance.</param>
    [ImportingConstructor]
    public AudiogramDataProvider(
      Lazy<IOfficeClientManager> officeClientManager,
      Lazy<IClinicalDataManager> clientDataManager,
      Lazy<IFittingSupport> fittingSupport)
    {
      this.officeClientManager = officeClientManager;
      this.clientDataManager = clientDataManager;
      this.fittingSupport = fittingSupport;
    }

    #endregion

    /// <inheritdoc />
    public ObservableSideable<CorrectedAudiogramSet> GetCorrectedAudiogram()
    {
      // Both sides start with empty sets, so callers get a non-null entry for each ear even when
      // nothing is stored for the session.
      ObservableSideable<CorrectedAudiogramSet> newAudiogram = new ObservableSideable<CorrectedAudiogramSet>()
      {
        Left = new CorrectedAudiogramSet(),
        Right = new CorrectedAudiogramSet()
      };

      Sideable<Galmeria.Phoenix.BusinessLogic.ClientManager.CorrectedAudiogram> measuredAudiogramSet =
        this.clientDataManager.Value.GetCorrectedAudiogram(this.fittingSupport.Value.SessionId);

      foreach (StrictSide side in newAudiogram.Sides)
      {
        // A side with no stored corrected audiogram is skipped and keeps its empty set.
        if (measuredAudiogramSet.Value(side) != null)
        {
          // Copying corrected audio to UI component itemconatatiner
          AddCorrectedAudiogram(measuredAudiogramSet.Value(side).ACCorrected, CorrectedAudiogramType.AcCorrected, newAudiogram[side]);
          // Each corrected kind is copied independently; a null kind is ignored inside
          // AddCorrectedAudiogram, so the others still fill.
          AddCorrectedAudiogram(measuredAudiogramSet.Value(side).BCCorrected, CorrectedAudiogramType.BcCorrected, newAudiogram[side]);
          AddCorrectedAudiogram(measuredAudiogramSet.Value(side).UCLCorrected, CorrectedAudiogramType.UclCorrected, newAudiogram[side]);
        }
      }

      return newAudiogram;
    }

    /// <inheritdoc />
    public SideableAudiogramSet GetOfficeAudiogram()
    {
      // The latest stored clinic audiogram for the current client is used, not one tied to the
      // fitting session.
      OfficeAudiogramData officeAudiogram = this.officeClientManager.Value.LoadLatestAudiogram(this.fittingSupport.Value.ClientId);
      SideableAudiogramSet newAudiogram = new SideableAudiogramSet();
      // With no clinic audiogram the returned set stays empty, with no id, module or date.
      if (officeAudiogram != null)
      {
        newAudiogram.ModuleId = officeAudiogram.ModuleId;
        newAudiogram.Id = officeAudiogram.Id;
        // The set's modification date is taken from the clinic audiogram's creation date.
        newAudiogram.ModificationDate = officeAudiogram.CreationDate;

        FillAudiogramWithOfficeAudiogramData(officeAudiogram.Audiogram, newAudiogram);
      }

      return newAudiogram;
    }

    /// <inheritdoc />
    public SideableAudiogramSet GetSessionAudiogram()
    {
      Sideable<Galmeria.Phoenix.BusinessLogic.AudiogramSet> sessionAudiogram = this.clientDataManager.Value.GetMeasuredAudiogram(this.fittingSupport.Value.SessionId);
      var newAudiogram = new SideableAudiogramSet();
      // A null session result yields an empty set rather than null.
      if (sessionAudiogram != null)
      {
        FillAudiogramWithMeasuredAudiogramData(sessionAudiogram, newAudiogram);
      }

      return newAudiogram;
    }

    /// <inheritdoc />
    public Sideable<AudiogramPoint[]> GetInSituAudiogram(string fittingSessionId = null)
    {
      Sideable<AudiogramPoint[]> newInSituAudiogram = new Sideable<AudiogramPoint[]>();
      // An empty session id is treated like a missing one and falls back to the current session,
      // unlike the two settings methods below, which fall back only on null.
      string sid = !string.IsNullOrEmpty(fittingSessionId) ? fittingSessionId : this.fittingSupport.Value.SessionId;
      Sideable<Galmeria.Phoenix.BusinessLogic.Audiogram> sessionInSituAudiogram = this.clientDataManager.Value.GetInSituAudiogram(sid);
      if (sessionInSituAudiogram != null)
      {
        foreach (StrictSide side in sessionInSituAudiogram.StrictSides())
        {
          Galmeria.Phoenix.BusinessLogic.Audiogram clientInSituAudiogram = sessionInSituAudiogram.Value(side);
          if (clientInSituAudiogram != null)
          {
            // Points follow the stored frequency order without filtering; Values and
            // MeasurementPointTags are indexed in step with Frequencies, so they must be at least
            // as long.
            AudiogramPoint[] newInSituSideAudiogram = new AudiogramPoint[clientInSituAudiogram.Frequencies.Length];
            for (int i = 0; i < clientInSituAudiogram.Frequencies.Length; i++)
            {
              newInSituSideAudiogram[i] = new AudiogramPoint()
              {
                Frequency = clientInSituAudiogram.Frequencies[i],
                Value = clientInSituAudiogram.Values[i],
                MeasurementPointTag = clientInSituAudiogram.MeasurementPointTags[i]?.MeasurementTag.ToString()
              };
            }

            // Sides whose in-situ audiogram is null are not assigned at all.
            newInSituAudiogram.Assign(side, newInSituSideAudiogram);
          }
        }
      }

      return newInSituAudiogram;
    }

    /// <inheritdoc />
    public bool IsBCAudiogramUsed(string fittingSessionId = null)
    {
      // Only a null id falls back to the current session; an empty string is passed on as it is.
      string sid = fittingSessionId ?? this.fittingSupport.Value.SessionId;
      return this.clientDataManager.Value.IsBCAudiogramUsed(sid);
    }

    /// <inheritdoc />
    public bool GetUseInSituAudiogramSetting(string fittingSessionId = null)
    {
      string sid = fittingSessionId ?? this.fittingSupport.Value.SessionId;
      return this.clientDataManager.Value.GetUseInSituAudiogramSetting(sid);
    }

    #region Private Methods

    /// <summary>
    /// Add specified audiogram to audiogram set.
    /// </summary>
    /// <param name="audiogram">The office audiogram data.</param>
    /// <param name="type">Type of the audiogram.</param>
    /// <param name="audiogramSet">The audiogram set to add data to.</param>
    private static void AddAudiogram(OfficeAudiogram audiogram, AudiogramType type, AudiogramSet audiogramSet)
    {
      Collection<AudiogramPoint> points = new Collection<AudiogramPoint>();
      // Iterating the standard frequency list keeps the points in that order and drops any stored
      // frequency not on it.
      foreach (double frequency in AudiologicalConstants.Frequencies)
      {
        if (audiogram.Frequencies.Contains(frequency))
        {
          double value = audiogram.GetValue(frequency);
          string measurementPointTag = null;
          // Tags are matched by exact frequency equality; the epsilon check only absorbs no real
          // rounding difference.
          OfficeMeasurementPointTag tag = audiogram.MeasurementPointTags.FirstOrDefault(m => Math.Abs(m.Frequency - frequency) < double.Epsilon);
          if (tag != null)
          {
            // The tag is stored as the enum member name, or null when the value has no named
            // member.
            measurementPointTag = Enum.GetName(typeof(OfficeAudiogramMeasurementTag), tag.MeasurementTag);
          }

          points.Add(new AudiogramPoint()
          {
            Frequency = frequency,
            Value = value,
            MeasurementPointTag = measurementPointTag
          });
        }
      }

      // Points are appended, so calling this twice for the same type duplicates them.
      audiogramSet[type].AddRange(points);
    }

    /// <summary>
    /// Adds audiograms from the specified session wide measured audiogram.
    /// </summary>
    /// <param name="audiogram">The audiogram.</param>
    /// <param name="type">Type of the audiogram.</param>
    /// <param name="audiogramSet">The audiogram set.</param>
    private static void AddAudiogram(Galmeria.Phoenix.BusinessLogic.Audiogram audiogram, AudiogramType type, AudiogramSet audiogramSet)
    {
      Collection<AudiogramPoint> points = new Collection<AudiogramPoint>();
      foreach (double frequency in AudiologicalConstants.Frequencies)
      {
        if (audiogram.Frequencies.Contains(frequency))
        {
          double value = audiogram.GetValue(frequency);
          string measurementPointTag = null;
          // Unlike the clinic overload, a null tag collection is tolerated here and simply gives
          // untagged points.
          if (audiogram.MeasurementPointTags?.FirstOrDefault(m => Math.Abs(m.Frequency - frequency) < double.Epsilon) is { } tag)
          {
            measurementPointTag = Enum.GetName(typeof(Galmeria.Phoenix.BusinessLogic.AudiogramMeasurementTag), tag.MeasurementTag);
          }

          points.Add(new AudiogramPoint()
          {
            Frequency = frequency,
            Value = value,
            MeasurementPointTag = measurementPointTag
          });
        }
      }

      audiogramSet[type].AddRange(points);
    }

    /// <summary>
    /// Adds corrected audiogram to views audiogram set.
    /// </summary>
    /// <param name="audiogram">The corrected audiogram in BLL Side Format.</param>
    /// <param name="type">The type of corrected audiogram.</param>
    /// <param name="audiogramSet">The views item containing audiogram.</param>
    private static void AddCorrectedAudiogram(Galmeria.Phoenix.BusinessLogic.Audiogram audiogram, CorrectedAudiogramType type, CorrectedAudiogramSet audiogramSet)
    {
      if (audiogram == null)
      {
        return;
      }

      Collection<AudiogramPoint> audiogramPoints = new Collection<AudiogramPoint>();
      // An audiogram without frequencies adds nothing; the points collection is then discarded.
      if (audiogram.Frequencies == null)
      {
        return;
      }

      // Corrected audiograms keep every stored frequency in stored order, without filtering to the
      // standard list.
      foreach (double frequency in audiogram.Frequencies)
      {
        double value = audiogram.GetValue(frequency);
        string tag = null;
        if (audiogram.MeasurementPointTags != null)
        {
          var measurementTag = audiogram.MeasurementPointTags.FirstOrDefault(m => Math.Abs(m.Frequency - frequency) < double.Epsilon);
          if (measurementTag != null)
          {
            tag = Enum.GetName(typeof(Galmeria.Phoenix.BusinessLogic.AudiogramMeasurementTag), measurementTag.MeasurementTag);
          }
        }

        audiogramPoints.Add(new AudiogramPoint()
        {
          Frequency = frequency,
          Value = value,
          MeasurementPointTag = tag
        });
      }

      audiogramSet[type].AddRange(audiogramPoints);
    }

    /// <summary>
    /// Fills the given <see cref="SideableAudiogramSet"/> with values from the given office audiogram set.
    /// </summary>
    /// <param name="audiogram">The strongly type data to fill from.</param>
    /// <param name="audiogramSet">The audiogram set to fill into.</param>
    private static void FillAudiogramWithOfficeAudiogramData(Sideable<Galmeria.Phoenix.BusinessLogic.Office.OfficeAudiogramSet> audiogram, SideableAudiogramSet audiogramSet)
    {
      FillAudiogramWithOfficeAudiogramData(StrictSide.Left, audiogram, audiogramSet);
      FillAudiogramWithOfficeAudiogramData(StrictSide.Right, audiogram, audiogramSet);
    }

    /// <summary>
    /// Fills the given <see cref="SideableAudiogramSet"/> with values from the given measured audiogram set.
    /// </summary>
    /// <param name="audiogram">The strongly type data to fill from.</param>
    /// <param name="audiogramSet">The audiogram set to fill into.</param>
    private static void FillAudiogramWithMeasuredAudiogramData(Sideable<Galmeria.Phoenix.BusinessLogic.AudiogramSet> audiogram, SideableAudiogramSet audiogramSet)
    {
      FillAudiogramWithMeasuredAudiogramData(StrictSide.Left, audiogram, audiogramSet);
      FillAudiogramWithMeasuredAudiogramData(StrictSide.Right, audiogram, audiogramSet);
    }

    /// <summary>
    /// Fills the given <see cref="SideableAudiogramSet"/> with values from the given office audiogram set.
    /// </summary>
    /// <param name="side">the side to fill.</param>
    /// <param name="audiogram">The strongly type data to fill from.</param>
    /// <param name="audiogramSet">The audiogram set to fill into.</param>
    private static void FillAudiogramWithOfficeAudiogramData(StrictSide side, Sideable<Galmeria.Phoenix.BusinessLogic.Office.OfficeAudiogramSet> audiogram, SideableAudiogramSet audiogramSet)
    {
      // A missing side leaves that ear's set empty.
      if (audiogram.HasSide(side))
      {
        if (audiogram.Value(side).ACAudiogram != null)
        {
          AddAudiogram(audiogram.Value(side).ACAudiogram, AudiogramType.Ac, audiogramSet.Audiograms[side]);
        }

        if (audiogram.Value(side).BCAudiogram != null)
        {
          AddAudiogram(audiogram.Value(side).BCAudiogram, AudiogramType.Bc, audiogramSet.Audiograms[side]);
        }

        if (audiogram.Value(side).UCLAudiogram != null)
        {
          AddAudiogram(audiogram.Value(side).UCLAudiogram, AudiogramType.Ucl, audiogramSet.Audiograms[side]);
        }
      }
    }

    /// <summary>
    /// Fills the given <see cref="SideableAudiogramSet"/> with values from the given measured audiogram set.
    /// </summary>
    /// <param name="side">the side to fill.</param>
    /// <param name="audiogram">The strongly type data to fill from.</param>
    /// <param name="audiogramSet">The audiogram set to fill into.</param>
    private static void FillAudiogramWithMeasuredAudiogramData(StrictSide side, Sideable<Galmeria.Phoenix.BusinessLogic.AudiogramSet> audiogram, SideableAudiogramSet audiogramSet)
    {
        if (audiogram.HasSide(side))
        {
          // Empty measured audiograms are skipped as well as null ones, so no empty type entries
          // are added.
          if (!audiogram.Value(side).ACAudiogram.IsNullOrEmpty())
          {
            AddAudiogram(audiogram.Value(side).ACAudiogram, AudiogramType.Ac, audiogramSet.Audiograms[side]);
          }

          if (!audiogram.Value(side).BCAudiogram.IsNullOrEmpty())
          {
            AddAudiogram(audiogram.Value(side).BCAudiogram, AudiogramType.Bc, audiogramSet.Audiograms[side]);
          }

          if (!audiogram.Value(side).UCLAudiogram.IsNullOrEmpty())
          {
            AddAudiogram(audiogram.Value(side).UCLAudiogram, AudiogramType.Ucl, audiogramSet.Audiograms[side]);
          }
        }
    }
    #endregion
  }
}
