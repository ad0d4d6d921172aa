/*
 * Keeps one record per REM session in the REM connection storage. Adding a session links a REM
 * session id to a fitting session id and seeds the record with empty serialized data; removing a
 * session deletes the record. The set and update methods pass a lambda and their own name to the
 * inherited SetSessionDataInRemSession, keyed by the fitting session id. That lambda fills in
 * per-side instrument details read from the fitting session. Set clears the module name and resets
 * the measurement progress time. Update stores a given module name and leaves the progress time as
 * it is.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
   /// <summary>
   /// The RemSessionDataAccessor class.
   /// </summary>
   [Export(typeof(IRemSessionDataAccessor), IsSingleton = true)]
   internal class RemSessionDataAccessor : CommonDataAccessor, IRemSessionDataAccessor
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="RemSessionDataAccessor"/> class.
      /// </summary>
      /// <param name="mediumConnectionStorage">A lazy Medium connection storage object used to handle medium session data.</param>
      /// <param name="remConnectionStorage">A lazy Rem connection storage object used to handle Rem session data.</param>
      /// <param name="logging">A logging service object used to log messages.</param>
      [ImportingConstructor]
      public RemSessionDataAccessor(Lazy<IMediumConnectionStorage> mediumConnectionStorage, Lazy<IRemConnectionStorage> remConnectionStorage, [Instance(IsOptional = true)] ILogging<RemSessionDataAccessor> logging = null)
         : base(remConnectionStorage, mediumConnectionStorage, logging)
      {
      }

      /// <inheritdoc/>
      public void AddRemSession(string remSessionId, string fittingSessionId)
      {
         // The record is fetched if it exists and created if not. If neither works, the method
         // throws, so no half-filled record is committed.
         if (RemConnectionStorage.TryGetOrCreateRemConnectionForWrite(remSessionId, out var remConnection) == false)
         {
            throw new NotSupportedException("TODO: SWSPTI-533 & SWSPTI-538 - AddRemSession: Unable to TryGetOrCreateRemConnection for sessionId.");
         }

         // The using block disposes the connection handle both after Commit and when any step
         // inside throws.
         using (remConnection)
         {
            remConnection.Session.FittingSessionId = fittingSessionId;
            // A freshly constructed RemConnectionSessionData, serialized to indented XML, replaces
            // whatever data an existing record held.
            remConnection.Session.Data = new RemConnectionSessionData().ToXmlString(new SerializationOptions { Beautify = true, UseXmlSerializer = true });
            // The fitting session id and the reset data are set on the record before this single
            // Commit.
            remConnection.Commit();
         }
      }

      /// <inheritdoc/>
      public void RemoveRemSession(string remSessionId)
      {
         // A failed delete is only logged, so removing an id that has no record does not throw.
         if (RemConnectionStorage.TryDeleteRemConnection(remSessionId) == false)
         {
            this.Log().Error($"Unable to {nameof(RemConnectionStorage.TryDeleteRemConnection)}('{remSessionId}')");
         }
      }

      /// <inheritdoc/>
      public void SetInitialDataInRemSession(SessionData sessionData)
      {
         // The fitting session id of the given data selects the REM record, and the lambda below
         // fills it in.
         SetSessionDataInRemSession(
            sessionData.SessionId,
            session =>
            {
               // The module name is cleared here; UpdateInitialDataInRemSession is the method that
               // sets a real name later.
               session.ModuleName = string.Empty;
               session.Rationales = GetRationales(sessionData);
               session.Programs = GetPrograms(sessionData);
               session.SerialNumbers = GetSerialNumbers(sessionData);
               session.FamilyNames = GetFamilyNames(sessionData);
               session.Styles = GetStyles(sessionData);
               session.FittingLevels = GetFittingLevels(sessionData);
               session.BatterySizes = GetBatterySizes(sessionData);
               // A new empty Sideable replaces any progress time left over from earlier
               // measurements.
               session.MeasurementProgressTime = new Sideable<DateTime>();
            },
            nameof(SetInitialDataInRemSession));
      }

      /// <inheritdoc/>
      public void UpdateInitialDataInRemSession(SessionData sessionData, string moduleName)
      {
         SetSessionDataInRemSession(
            sessionData.SessionId,
            session =>
            {
               // The progress time is not touched, so a measurement already under way keeps its
               // recorded times.
               session.ModuleName = moduleName;
               session.Rationales = GetRationales(sessionData);
               session.Programs = GetPrograms(sessionData);
               session.SerialNumbers = GetSerialNumbers(sessionData);
               session.FamilyNames = GetFamilyNames(sessionData);
               session.Styles = GetStyles(sessionData);
               session.FittingLevels = GetFittingLevels(sessionData);
               session.BatterySizes = GetBatterySizes(sessionData);
            },
            nameof(UpdateInitialDataInRemSession));
      }

      /// <summary>
      /// Only the first program setup on each side is read. A side with no instrument selected gets
      /// null through the null-conditional operator, for example Left set and Right null when only
      /// the left instrument is chosen.
      /// </summary>
      private static Sideable<string> GetRationales(SessionData sessionData)
      {
         return new Sideable<string>
         {
            Left = sessionData.InstrumentSelection.Left?.Programs.ProgramSetups[0].RationaleName,
            Right = sessionData.InstrumentSelection.Right?.Programs.ProgramSetups[0].RationaleName
         };
      }

      /// <summary>
      /// The template comes from the same first program setup used for the rationale, so the two
      /// values always describe the same program.
      /// </summary>
      private static Sideable<string> GetPrograms(SessionData sessionData)
      {
         return new Sideable<string>
         {
            Left = sessionData.InstrumentSelection.Left?.Programs.ProgramSetups[0].ProgramTemplate,
            Right = sessionData.InstrumentSelection.Right?.Programs.ProgramSetups[0].ProgramTemplate
         };
      }

      private static Sideable<string> GetSerialNumbers(SessionData sessionData)
      {
         return new Sideable<string>
         {
            Left = sessionData.InstrumentSelection.Left?.SerialNumber,
            Right = sessionData.InstrumentSelection.Right?.SerialNumber
         };
      }

      private static Sideable<string> GetFamilyNames(SessionData sessionData)
      {
         // Each side's product model comes from an extension on InstrumentKey; a missing side
         // again yields null instead of throwing.
         return new Sideable<string>
         {
            Left = sessionData.InstrumentSelection.Left?.InstrumentKey.ProductModel(),
            Right = sessionData.InstrumentSelection.Right?.InstrumentKey.ProductModel()
         };
      }

      private static Sideable<string> GetStyles(SessionData sessionData)
      {
         return new Sideable<string>
         {
            Left = sessionData.InstrumentSelection.Left?.InstrumentKey.Style(),
            Right = sessionData.InstrumentSelection.Right?.InstrumentKey.Style()
         };
      }

      private static Sideable<string> GetFittingLevels(SessionData sessionData)
      {
         return new Sideable<string>
         {
            Left = sessionData.InstrumentSelection.Left?.InstrumentKey.FittingLevel(),
            Right = sessionData.InstrumentSelection.Right?.InstrumentKey.FittingLevel()
         };
      }

      /// <summary>
      /// Battery size is read per side in the same way, so a one-sided fitting leaves the other
      /// side null.
      /// </summary>
      private static Sideable<string> GetBatterySizes(SessionData sessionData)
      {
         return new Sideable<string>
         {
            Left = sessionData.InstrumentSelection.Left?.InstrumentKey.BatterySize(),
            Right = sessionData.InstrumentSelection.Right?.InstrumentKey.BatterySize()
         };
      }
   }
}
