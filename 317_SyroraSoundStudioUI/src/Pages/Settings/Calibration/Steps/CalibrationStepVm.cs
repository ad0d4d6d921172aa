using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.UI.Infrastructure;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    /// <summary>
    /// One step of the speaker calibration; the calibration state is handed from step to step.
    /// </summary>
    public abstract class CalibrationStepVm : ViewModel
    {
        public abstract ILocalized<string> Title { get; }

        public abstract int Order { get; }

        public abstract CalibrationStep Step { get; }

        public abstract bool CanMoveNext { get; }

        public virtual bool IsStartOverVisible => true;

        public virtual bool IsHeaderVisible => true;

        protected CalibrationState CalibrationState { get; private set; }

        /// <summary>
        /// The step that follows this one; by default the next in order.
        /// </summary>
        public virtual CalibrationStep GetMoveNextStep()
        {
            return Step + 1;
        }

        public virtual void OnEnter(CalibrationState calibrationState)
        {
            CalibrationState = calibrationState;
        }

        public virtual void OnExit(bool isMoveNext)
        {
        }

        public virtual void ResetStep()
        {
        }
    }
}
