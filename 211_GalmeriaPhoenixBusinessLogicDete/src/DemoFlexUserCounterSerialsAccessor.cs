/*
 * Records serial numbers in a list inside the session's technical data and answers whether a given
 * serial is already listed. The class holds no state of its own, so the single shared instance
 * works on whatever session is passed in.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;
    using System.Collections.Generic;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IDemoFlexUserCounterSerialsAccessor), IsSingleton = true)]
    public class DemoFlexUserCounterSerialsAccessor : IDemoFlexUserCounterSerialsAccessor
    {
        [ImportingConstructor]
        public DemoFlexUserCounterSerialsAccessor()
        {
        }

        public bool HasSerialNumber(SessionData sessionData, string serialNumber)
        {
            if (sessionData == null)
            {
                throw new ArgumentNullException(nameof(sessionData));
            }

            var sdTechnicalData = sessionData.ClientData.TechnicalData;
            // A missing technical data block or list means nothing has been saved yet, so the
            // answer is false rather than an exception.
            if (sdTechnicalData?.SerialNumbersOfCountedDemoHIs == null)
            {
                return false;
            }

            return sdTechnicalData.SerialNumbersOfCountedDemoHIs.Contains(serialNumber);
        }

        public void SaveSerialNumber(SessionData sessionData, string serialNumber)
        {
            if (sessionData == null)
            {
                throw new ArgumentNullException(nameof(sessionData));
            }

            if (sessionData.ClientData.TechnicalData == null)
            {
                sessionData.ClientData.TechnicalData = new TechnicalData();
            }

            if (sessionData.ClientData.TechnicalData.SerialNumbersOfCountedDemoHIs == null)
            {
                sessionData.ClientData.TechnicalData.SerialNumbersOfCountedDemoHIs =
                    new List<string>();
            }

            // Add appends without checking for an existing entry, so saving the same serial twice
            // stores it twice; HasSerialNumber still reports true either way.
            sessionData.ClientData.TechnicalData.SerialNumbersOfCountedDemoHIs.Add(serialNumber);
        }
    }
}
