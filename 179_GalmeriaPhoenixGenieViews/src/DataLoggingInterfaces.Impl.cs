/*
 * Keeps the per-side data logging display choice (session, program slot, whether all programs are
 * shown) and the string identifiers used by data logging views. The manager builds a default
 * choice lazily from the sessions its base returns and hands out copies, so callers cannot change
 * the stored choice except through the setters. Each setter edits the stored entry in place and
 * publishes an event only when something actually changed. Clearing session data drops the stored
 * choice so the next read rebuilds it, which means GetConfiguration must have run before any
 * setter is called.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
   /// <summary>
   /// Per-side display choice: which session, which program slot, and whether all programs are
   /// shown instead of that single slot.
   /// </summary>
   public class DataLoggingConfigurationData
   {
      public int SessionId { get; set; }
      public ProgramSlot ProgramSlot { get; set; }
      public bool IsAllProgramsSelected { get; set; }
   }

   /// <summary>
   /// String identifiers for accessories, volume levels, usage-time buckets, program use, advice
   /// and tabs; the last four are read-only properties, not constants, so they are not compile-time
   /// values.
   /// </summary>
   public static class DataLoggingConstants
   {
      public const string AccessoryAutoPhone = "AutoPhoneId";
      public const string AccessoryTVBox = "TVBoxId";
      public const string AccessoryIPhone = "IPhoneId";

      public const string VolumeControlLevelSoft = "SoftId";
      public const string VolumeControlLevelModerate = "ModerateId";
      public const string VolumeControlLevelLoud = "LoudId";

      public const string UsageTimeLess05Hours = "Less05Hrs";
      public const string UsageTimeFrom05To2Hours = "From05To2Hrs";
      public const string UsageTimeFrom2To4Hours = "From2To4Hrs";
      public const string UsageTimeFrom4To8Hours = "From4To8Hrs";
      public const string UsageTimeFrom8To12Hours = "From8To12Hrs";
      public const string UsageTimeFrom12To20Hours = "From12To20Hrs";
      public const string UsageTimeMoreThan20Hours = "MoreThan20Hrs";

      public const string ProgramUseProgram1 = "Program1Id";
      public const string ProgramUseProgram2 = "Program2Id";
      public const string ProgramUseProgram3 = "Program3Id";
      public const string ProgramUseProgram4 = "Program4Id";
      public const string ProgramUseAccessories = "AccessoriesId";


      public const string AdviceVolumeControlAverageUsage = "VCAverageUsage";

      public const string SummaryTab = "SummaryTabId";
      public const string UsageTab = "UsageTabId";
      public const string VolumeControlTab = "VolumeControlTabId";
      public static string EnvironmentTabId { get => "EnvironmentTabId"; }
      public static string SpeechActivityTabId { get => "SpeechActivityTabId"; }
      public static string SoundEqualizerTabId { get => "SoundEqualizerTabId"; }
      public static string WearingTimeCounterAvailableId { get => "WearingTimeCounterAvailableId"; }
   }

   /// <summary>
   /// One singleton serves both interfaces, so a choice made through one is what the other reads.
   /// </summary>
   [Export(new[] { typeof(IDataLoggingManager), typeof(IDataLoggingConfigurationManager)}, IsSingleton = true)]
   public class DataLoggingManager : CommonUI.Support.DataLoggingManagerBase, IDataLoggingManager, IDataLoggingConfigurationManager
   {
      // Null until the first GetConfiguration and again after ClearSessionsData; the setters
      // dereference it and mutate its entries in place.
      private Sideable<DataLoggingConfigurationData> currentConfiguration;

      [ImportingConstructor]
      public DataLoggingManager(Lazy<CommonUI.IProvideFittingSession> provideFittingSession,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<BusinessLogic.MemoryDataManager.IMemoryDataManager> memoryDataManager) : base(provideFittingSession,
            eventAggregator, memoryDataManager)
      {
      }

      // Lists every session without on-time filtering.
      public override Sideable<BusinessLogic.MemoryDataManager.MemorySession[]> GetAllAvailableSessions()
      {
         return GetAllSessions(false);
      }

      protected override void EnsureConfigurationLoaded()
      {
         GetConfiguration();
      }

      protected override BusinessLogic.MemoryDataManager.MemorySession[] SortMemorySessions(BusinessLogic.MemoryDataManager.MemorySession[] memorySessions)
      {
         return SortMemorySessionsLatestFirst(memorySessions);
      }

      public override void ClearSessionsData()
      {
         base.ClearSessionsData();
         // Forces the next GetConfiguration to rebuild defaults from the current session data.
         currentConfiguration = null;
      }

      /// <summary>
      /// Gets the active configuration (for each side) or the default configuration (latest session and all programs) if none is present.
      /// </summary>
      public Sideable<DataLoggingConfigurationData> GetConfiguration()
      {
         var ret = new Sideable<DataLoggingConfigurationData>();

         // Default per side: the first session the base lists, all programs selected, and the slot
         // of that session's first program; First throws if that session has no programs.
         if(currentConfiguration == null)
         {
            var sessions = GetAllSessions(false);
            var c = new Sideable<DataLoggingConfigurationData>();

            // A side with no sessions gets no entry in the default configuration.
            foreach(var side in sessions.StrictSides())
            {
               var s = sessions.Value(side);
               if(s.Any())
               {
                  var session = s.First();
                  c.Assign(side, new DataLoggingConfigurationData
                  {
                     ProgramSlot = session.Programs.First().ProgramSlot,
                     IsAllProgramsSelected = true
                  });
                  c.Value(side).SessionId = session.SessionId;
               }
            }
            currentConfiguration = c;
         }

         // Copies every stored entry into a new object, so editing the returned configuration
         // leaves the stored choice unchanged.
         foreach(var side in currentConfiguration.StrictSides())
         {
            ret.Assign(side, new DataLoggingConfigurationData
            {
               ProgramSlot = currentConfiguration.Value(side).ProgramSlot,
               IsAllProgramsSelected = currentConfiguration.Value(side).IsAllProgramsSelected,
               SessionId = currentConfiguration.Value(side).SessionId
            });
         }

         return ret;
      }

      /// <summary>
      /// Sets the data logging session to display for a given side
      /// </summary>
      /// <param name="side">The <see cref="Side"/> for which to set the configuration </param>
      /// <param name="sessionId">The id of the session.</param>
      public void SetSession(StrictSide side, int sessionId)
      {
         // currentConfiguration is null before the first GetConfiguration or after
         // ClearSessionsData, so this call fails in that state.
         var config = currentConfiguration.Value(side);

         // A new session resets the choice to all programs with Program1 as slot and publishes;
         // passing the current id does nothing and keeps any single-program choice.
         if(config.SessionId != sessionId)
         {
            config.SessionId = sessionId;
            config.IsAllProgramsSelected = true;
            config.ProgramSlot = ProgramSlot.Program1;
            PublishEvent();
         }
      }

      /// <summary>
      /// Sets the specified program to be displayed for a given side.
      /// </summary>
      /// <param name="side">The <see cref="Side"/> for which to set the configuration </param>
      /// <param name="program">The program (<see cref="ProgramSlot"/>) to set.</param>
      public void SetProgram(StrictSide side, ProgramSlot program)
      {
         var config = currentConfiguration.Value(side);

         // Also publishes when the slot is the same but all programs were shown, because picking
         // one slot still changes the display. Example: slot Program2 with all selected,
         // SetProgram(Program2) clears the flag and publishes.
         if(config.ProgramSlot != program || config.IsAllProgramsSelected)
         {
            config.IsAllProgramsSelected = false;
            config.ProgramSlot = program;
            PublishEvent();
         }
      }

      /// <summary>
      /// Sets the all programs property to display all programs from the given session.
      /// </summary>
      /// <param name="side">The <see cref="Side"/> for which to set the configuration </param>
      public void SetAllPrograms(StrictSide side)
      {
         var config = currentConfiguration.Value(side);

         // ProgramSlot is kept, so a later SetProgram with that same slot still publishes because
         // the all flag is now set.
         if(config.IsAllProgramsSelected == false)
         {
            config.IsAllProgramsSelected = true;
            PublishEvent();
         }
      }

      // Reachable only through the interface; passes the filter flag unchanged to the base method.
      Sideable<BusinessLogic.MemoryDataManager.MemorySession[]> IDataLoggingConfigurationManager.GetAllSessions(bool filterForOnTime = false)
      {
         return GetAllSessions(filterForOnTime);
      }
   }
}
