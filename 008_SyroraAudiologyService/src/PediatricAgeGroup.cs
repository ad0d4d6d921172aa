using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService
{
	/// <summary>
	/// The pediatric age group.
	/// </summary>
	public class PediatricAgeGroup
    {
        /// <summary>
        /// Gets or sets the lower age boundary [months].
        /// </summary>
        public int LowerAgeBoundaryInMonths { get; set; }

        /// <summary>
        /// Gets or sets the upper age boundary [months].
        /// </summary>
        public int UpperAgeBoundaryInMonths { get; set; }

        /// <summary>
        /// Gets or sets the  pediatric OSN Preferences.
        /// </summary>
        public PediatricGenerationDependentPreferences OsnPreferences { get; set; }

        /// <summary>
        /// Gets or sets the  pediatric DNN Preferences.
        /// </summary>
        public PediatricGenerationDependentPreferences DnnPreferences { get; set; }

        /// <summary>
        /// Gets or sets if volume control is enabled or not. 
        /// </summary>
        public bool VolumeControl { get; set; }

        /// <summary>
        /// Gets or sets if spatial noise reduction is enabled or not. 
        /// </summary>
        public bool SpatialNoiseReduction { get; set; }

        /// <summary>
        /// Deep copy: the preference objects are copied, so changing the copy's OSN or DNN
        /// preferences leaves the original untouched. Null preferences stay null.
        /// </summary>
        public PediatricAgeGroup Copy()
        {
            return new PediatricAgeGroup
            {
                LowerAgeBoundaryInMonths = this.LowerAgeBoundaryInMonths,
                UpperAgeBoundaryInMonths = this.UpperAgeBoundaryInMonths,
                OsnPreferences = this.OsnPreferences?.Copy(),
                DnnPreferences = this.DnnPreferences?.Copy(),
                VolumeControl = this.VolumeControl,
                SpatialNoiseReduction = this.SpatialNoiseReduction,
            };
        }

    }

}
