namespace Syrora.MpHal.MetaxRuntimeModel {
    /// <summary>
    /// ScopeSelectionVariable sets Big. When left unset, Orientation holds the Endian value 0.
    /// </summary>
    public class Storage {
        ///<summary>
        ///  Used for storing orientation of the variable.
        ///</summary>
        public Endian Orientation {
            get; set;
        }
    }
}
