/*
 * Adapts a HiPro facade to the ExtendedMediumController base. Medium properties are stored in
 * InitializeSpecificBeforeAsync, then handed to the facade in InitializeSpecificAfterAsync so it
 * can log in and configure the device. Every later property update goes to the facade before the
 * base stores it. Port controllers made here all share the same facade, and the controller can
 * check the device's driver and firmware versions against the minimum in the version info.
 * Disposing drops the facade and version info references, after which GetIsOpenAsync reports
 * false.
 */
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.HiPro
{
   public abstract class HiproMediumControllerBase : ExtendedMediumController
   {
      /// <summary>
      /// Protected field IHiproMediumFacade
      /// </summary>
      protected IHiproMediumFacade facade;

      /// <summary>
      /// Private field IHiProVersionInfo
      /// </summary>
      private IHiProVersionInfo hiProVersionInfo;

      /// <summary>
      /// Private field string[] delimiterChars
      /// </summary>
      private readonly char[] delimiterChars = new char[] { '.', ',' };

      /// <summary>
      /// Initializes a new instance of the <see cref="HiproMediumControllerBase"/> class.
      /// </summary>
      /// <param name="facade">The facade.</param>
      /// <param name="hiProVersionInfo">The HiPro version info.</param>
      /// <param name="loggerProvider">The logger provider type ILoggerProvider.</param>
      public HiproMediumControllerBase(IHiproMediumFacade facade, IHiProVersionInfo hiProVersionInfo, ILoggerProvider loggerProvider)
          : base(loggerProvider)
      {
         this.facade = facade;
         this.hiProVersionInfo = hiProVersionInfo;
      }

      /// <inheritdoc/>
      protected override Task<IMediumPortController> CreatePortControllerAsync(string port)
      {
         // Every port controller gets this same facade and only its own port name, so all ports
         // share one HiPro session.
         return Task.FromResult((IMediumPortController)new HiproMediumPortController(this.facade, port));
      }

      /// <inheritdoc/>
      public override Task<bool> GetIsOpenAsync()
      {
         // The null check covers a disposed controller, whose facade reference has been cleared;
         // an unavailable medium reads as closed whatever the facade state.
         return Task.FromResult(this.IsMediumAvailable && this.facade != null && this.facade.IsOpen);
      }

      /// <inheritdoc/>
      public override async Task SetAvailabilityAsync(bool value)
      {
         await base.SetAvailabilityAsync(value).ConfigureAwait(false);
         // Clears the facade's open flag, so GetIsOpenAsync returns false until initialization
         // opens the medium again.
         this.facade.MediumNeedsInitialization();
      }

      /// <inheritdoc/>
      public override bool SupportsHighSpeed => this.facade.SupportsHighSpeed;

      /// <inheritdoc/>
      protected override Task InitializeSpecificBeforeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties)
      {
         this.ClearMediumProperties();
         // Calls the base method directly instead of the override, so the incoming set is stored
         // without the facade comparing it against older values or touching the device.
         base.UpdateMediumProperties(properties.ToArray());

         // Parses the edition name case-insensitively; on failure TryParse leaves the enum's
         // default value in requiredConnectionType and initialization carries on with it.
         if (!Enum.TryParse(mediumConnection.Edition, true, out ConnectionTypes requiredConnectionType))
         {
            this.Logger?.Info("Unable to parse connection type:'{0}'. Defaulting to:'{1}'", new object[] { mediumConnection.Edition, ConnectionTypes.NotSpecified }, nameof(this.InitializeSpecificBeforeAsync));
         }

         // Goes through the overriding UpdateMediumProperties, so the facade also sees the set;
         // the added RequiredConnectionType entry is what the facade's OpenMedium reads to choose
         // the login type.
         this.UpdateMediumProperties(this.MediumProperties.Select(mp => mp.Value).Union(new List<MediumProperty>() { new MediumProperty("RequiredConnectionType", typeof(ConnectionTypes), requiredConnectionType, true) }).ToArray());
         return Task.CompletedTask;
      }

      /// <inheritdoc/>
      protected override Task InitializeSpecificAfterAsync()
      {
         // Runs after the before-step has stored the properties, so the facade logs in and
         // configures the device with the full set, RequiredConnectionType included.
         this.facade.OpenMedium(this.MediumProperties);
         return Task.CompletedTask;
      }

      /// <inheritdoc/>
      public override Task CloseAsync()
      {
         return this.facade.CloseMediumAsync();
      }

      /// <inheritdoc/>
      public override void UpdateMediumProperties(params MediumProperty[] properties)
      {
         // The facade must run first so it compares the new values with the still-unchanged
         // current ones; if the base stored them first, no difference would be seen and the device
         // would not be reprogrammed.
         this.facade.UpdateMediumProperties(this.MediumProperties, properties);
         base.UpdateMediumProperties(properties.ToArray());
      }

      /// <inheritdoc/>
      public override Task<ICollection<IDictionary<string, string>>> DetectProgrammingDeviceAsync(bool onlyFirstInstance, CancellationToken cancellationToken)
      {
         // The facade's detection runs synchronously and the result is wrapped in a completed
         // task, so the caller blocks for the whole detection.
         return Task.FromResult(this.facade.DetectProgrammingDevice(this.MediumProperties, cancellationToken));
      }

      /// <summary>
      /// Compares version parts left to right: the first part where the minimum is higher throws
      /// too-old, the first part where it is lower ends the loop as a pass, and equal parts move
      /// on. Example: minimum "2.1" against actual "2.3.0" gives 2=2, then 1&lt;3, break, pass;
      /// against "2.0.5" it gives 1&gt;0, too old.
      /// </summary>
      private void CheckMediumVersion(IDictionary<string, string> mediumVersionInfo)
      {
         try
         {
            var driverVersion = mediumVersionInfo["DllVersion"].Split(this.delimiterChars, 3);
            var minimalDriverVersion = this.hiProVersionInfo.DllVersion.Split(this.delimiterChars, 3);

            // An actual version with fewer parts than the minimum cannot be compared part by part,
            // so it is rejected.
            if (minimalDriverVersion.Length > driverVersion.Length)
            {
               throw new ArgumentException("Expected dll version has more elements than actual dll version.");
            }
            else
            {
               for (int i = 0; i < minimalDriverVersion.Length; i++)
               {
                  if (Convert.ToInt32(minimalDriverVersion[i], CultureInfo.InvariantCulture) > Convert.ToInt32(driverVersion[i], CultureInfo.InvariantCulture))
                  {
                     throw new MediumException(ErrorId.HiProDriverVersionTooOld, false, "Actual dll version is too old.");
                  }

                  if (Convert.ToInt32(minimalDriverVersion[i], CultureInfo.InvariantCulture) < Convert.ToInt32(driverVersion[i], CultureInfo.InvariantCulture))
                  {
                     break;
                  }
               }
            }

            var firmwareVersion = mediumVersionInfo["FirmwareVersion"].Split(this.delimiterChars, 3);
            var minimalFirmwareVersion = this.hiProVersionInfo.FirmwareVersion.Split(this.delimiterChars, 3);

            if (minimalFirmwareVersion.Length > firmwareVersion.Length)
            {
               throw new ArgumentException("Expected firmware version has more elements than actual firmware version.");
            }
            else
            {
               for (int i = 0; i < minimalFirmwareVersion.Length; i++)
               {
                  if (Convert.ToInt32(minimalFirmwareVersion[i], CultureInfo.InvariantCulture) > Convert.ToInt32(firmwareVersion[i], CultureInfo.InvariantCulture))
                  {
                     throw new MediumException(ErrorId.HiProFirmwareVersionTooOld, false, string.Format(CultureInfo.InvariantCulture, "Actual firmware version is too old (current version = {0}, minimum version = {1}).", mediumVersionInfo["FirmwareVersion"], this.hiProVersionInfo.FirmwareVersion));
                  }

                  if (Convert.ToInt32(minimalFirmwareVersion[i], CultureInfo.InvariantCulture) < Convert.ToInt32(firmwareVersion[i], CultureInfo.InvariantCulture))
                  {
                     break;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Every exception from the try block is rewrapped as HiProFaultyVersionInfo, with the
            // original kept as inner exception and its message appended. That includes the too-old
            // MediumExceptions above, missing keys and format errors.
            throw new MediumException(ErrorId.HiProFaultyVersionInfo, false, "Hipro driver and firmware is out-of-date." + Environment.NewLine + ex.Message, ex);
         }
      }

      /// <inheritdoc/>
      public override void CheckMediumVersion()
      {
         // The facade reads the version info held by the wrapper's login handler without logging
         // in itself.
         IDictionary<string, string> dllVersionInfo = this.facade.GetVersion();
         this.CheckMediumVersion(dllVersionInfo);
      }

      /// <summary>
      /// Releases all resources used by this <see cref="MediumController" />.
      /// </summary>
      /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            base.Dispose(disposing);
            // Once the facade is cleared, GetIsOpenAsync reports false through its null check.
            this.facade = null;
            this.hiProVersionInfo = null;
         }
      }
   }
}
