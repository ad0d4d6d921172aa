/*
 * Builds an ordered list of measurement steps through a fluent interface, and each call appends
 * one step made by the given factory. Every method returns the same builder, so calls can be
 * chained. Steps exposes the list in the order the steps were added, for a caller to run.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class StepBuilder
    {
        private readonly List<IMeasurementStep> steps = new List<IMeasurementStep>();
        private readonly IStepFactory factory;

        /// <summary>
        /// Returns the live list rather than a copy, so steps added later are visible through any
        /// reference already obtained.
        /// </summary>
        public IEnumerable<IMeasurementStep> Steps
        {
            get
            {
                return this.steps;
            }
        }

        public StepBuilder(IStepFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Places the nested steps between a mute step and an unmute step. The callback fills a
        /// fresh builder on the same factory, and its steps are spliced in between. For example,
        /// WhileMuted(b =&gt; b.PerformEqualization()) yields mute, equalization, unmute. Nested
        /// calls give nested brackets.
        /// </summary>
        public StepBuilder WhileMuted(Action<StepBuilder> buildStepsWhileMuted)
        {
            this.steps.Add(this.factory.CreateMuteInstrumentStep());
            var mutedStepBuilder = new StepBuilder(this.factory);
            buildStepsWhileMuted(mutedStepBuilder);
            this.steps.AddRange(mutedStepBuilder.Steps);
            this.steps.Add(this.factory.CreateUnmuteInstrumentStep());

            return this;
        }

        public StepBuilder PerformEqualization()
        {
            this.steps.Add(this.factory.CreateEqualizationStep());

            return this;
        }

        public StepBuilder PerformGainAdjustement()
        {
            this.steps.Add(this.factory.CreatePerformGainAdjustment());

            return this;
        }

        public StepBuilder PerformMeasurement(MeasurementType type)
        {
            this.steps.Add(this.factory.CreatePerformMeasurementStep(type));

            return this;
        }

        public StepBuilder SetSessionDataForAutomaticMeasurement()
        {
            this.steps.Add(this.factory.CreateSessionDataForAutomaticMeasurement());

            return this;
        }

        public StepBuilder LogDataAfterMeasurement()
        {
            this.steps.Add(this.factory.CreateLogAfterMeasurement());

            return this;
        }

        public StepBuilder ConsiderReprescription()
        {
            this.steps.Add(this.factory.CreateConsiderReprescriptionStep());

            return this;
        }

        public StepBuilder PrepareForMeasurement()
        {
            this.steps.Add(this.factory.CreatePrepareMeasurementStep());

            return this;
        }

        public StepBuilder PrepareSessionStateForAidedMeasurement()
        {
            this.steps.Add(this.factory.CreatePrepareSessionStateForAidedMeasurementStep());

            return this;
        }
    }
}
