/*
 * Holds the per-session state of a device connection and can produce a copy of itself, which the
 * session storage hands out instead of the stored object.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System;
    using System.Collections.Generic;
    using Phoenix;

    internal class ClfsSession : ISession
    {
        public ICollection<MeasurementOutput> MeasurementOutputs { get; set; } = new List<MeasurementOutput>();

        public Sideable<bool> IsMeasurementRunning { get; protected set; } = new Sideable<bool>();

        public string SessionId { get; set; }

        public ISelmeMexWrapper ApiWrapper { get; set; }

        public EqualizeSetup EqualizeSetup { get; set; }

        public bool WasMeasurementStopped { get; set; }

        public Action LastAction { get; set; }

        public bool DeviceConfigurationLost { get; set; }

        /// <summary>
        /// ApiWrapper, EqualizeSetup and LastAction are copied as references, so the copy and the
        /// original share them. The side flags get a new Sideable, and each measurement output is
        /// copied through its own Copy.
        /// </summary>
        public ISession Copy()
        {
            var result = new ClfsSession
            {
                ApiWrapper = this.ApiWrapper,
                EqualizeSetup = this.EqualizeSetup,
                SessionId = this.SessionId,
                WasMeasurementStopped = this.WasMeasurementStopped,
                IsMeasurementRunning = new Sideable<bool> { Left = this.IsMeasurementRunning.Left, Right = this.IsMeasurementRunning.Right },
                LastAction = this.LastAction,
                DeviceConfigurationLost = this.DeviceConfigurationLost,
            };

            if (this.MeasurementOutputs != null)
            {
                foreach (var measurementOutput in this.MeasurementOutputs)
                {
                    result.MeasurementOutputs.Add(measurementOutput.Copy());
                }
            }
            else
            {
                // A null list stays null in the copy instead of becoming the empty list the
                // initializer created.
                result.MeasurementOutputs = null;
            }

            return result;
        }
    }
}
