using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// None is the first member, so it is the default value.
    /// </summary>
    internal enum AttachmentMethod
    {
        None,

        /// <summary>
        /// PHC9221-Abutment.2 HM position-8
        /// </summary>
        Abutment,

        /// <summary>
        /// PHC9221-Softband.2 HM position-7
        /// </summary>
        Softband,

        /// <summary>
        /// PHC9221-Implant.2 HM position-11
        /// </summary>
        Implant,
    }
}
