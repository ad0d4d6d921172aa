using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// Class containing master volume control state.
    /// </summary>
    [SessionDataContract]    
    public class MasterVolumeControlState : IGenericDataObject
    {
        /// <summary>
        /// Literal indicating the state of the Master Volume Control.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MasterVolumeControlState()
        {            
        }

        /// <summary>
        /// Constructor for master volume control settings.
        /// </summary>
        /// <param name="state">Literal state of device.</param>
        public MasterVolumeControlState(string state) 
        {
            // Stored as given, with no validation; null or empty text is accepted.
            State = state;
        }

        /// <summary>
        /// Copy the contents of a master volume control state object.
        /// </summary>
        /// <returns>Copy object as interface.</returns>
        public IGenericDataObject Copy()
        {
            // Sharing the State reference keeps the copy independent because .NET strings are
            // immutable, so changing one object's State never affects the other. A null State is
            // copied as null.
            return new MasterVolumeControlState(this.State);
        }
    }
}
