namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;

    /// <summary>
    /// Only to be used by Sopi
    /// Can be used to indentify a control vector base address in the ControlVectorTable
    /// </summary>
    public class ControlVectorActivationRamLocator : Locator
    {
        /// <summary>
        /// The address of the control vector pointer in the firmware.
        /// </summary>
        public int PointerAddress { get; set; }

        /// <summary>
        /// The base address of the control vector defined in the firmware context (AM).
        /// </summary>
        public int StartAddress { get; set; }

        /// <summary>
        /// Can be used to identify a control vector base address in the Control Vector Table using the locator.
        /// </summary>
        public ControlVectorActivationRamLocator()
        {
            Kind = LocatorType.ActivateControlVector;
        }

        /// <summary>
        /// Ordered by StartAddress only; PointerAddress plays no part, so equal start addresses
        /// make equal locators.
        /// </summary>
        protected override int Compare(object other)
        {
            // Through CompareTo this is reached only with the same runtime type.
            if (!(other is ControlVectorActivationRamLocator that))
            {
                return 1;
            }

            return this.StartAddress.CompareTo(that.StartAddress);
        }

        public override string ToString()
        {
            return $"{Kind}, startAddress: {StartAddress}, pointerAddress: {PointerAddress}";
        }
    }

    /// <summary>
    /// Only to be used by Sopi
    /// Can be used to indentify a region address in the RegionRuntimeTable
    /// </summary>
    public class RegionActivationRamLocator : Locator
    {
        /// <summary>
        /// The address of the object in the firmware context (AM).
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// Can be used to identify a region address in the RegionRuntimeTable.
        /// </summary>
        public RegionActivationRamLocator()
        {
            Kind = LocatorType.ActivateRegion;
        }

        /// <summary>
        /// Ordered and matched by Address alone.
        /// </summary>
        protected override int Compare(object other)
        {
            if (!(other is RegionActivationRamLocator that))
            {
                return 1;
            }

            return Address.CompareTo(that.Address);
        }

        public override string ToString()
        {
            return $"{Kind}, address: {Address}";
        }
    }
    
    /// <summary>
    /// Can be used to identify an effect state valueId in the EffectStateRuntimeTable
    /// </summary>
    public class EffectStateSelectionRamLocator : Locator
    {
        /// <summary>
        /// The key of the EffectStateSelectionDefinition selecting the ControlVectorDefinition.
        /// </summary>
        public int EffectKey { get; set; }

        /// <summary>
        /// Can be used to identify an effect state record valueId in the EffectStateSelectionRuntimeTable.
        /// </summary>
        public EffectStateSelectionRamLocator()
        {
            Kind = LocatorType.EffectStateSelectionRam;
        }

        /// <summary>
        /// Ordered and matched by EffectKey alone.
        /// </summary>
        protected override int Compare(object other)
        {
            if (!(other is EffectStateSelectionRamLocator that))
            {
                return 1;
            }

            return EffectKey.CompareTo(that.EffectKey);
        }

        public override string ToString()
        {
            return $"{Kind}, effectKey: {EffectKey}";
        }
    }
}
