/*
 * Builds a change-notifying snapshot of one instrument on one side, filled once in the constructor
 * from an InstrumentKey. Serial number and software revision are wrapped as label/value items,
 * while family, style and price point are copied as plain strings.
 */
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    public class DemoManagerInfo : NotifyPropertyChanged
    {
        public DemoManagerInfo(StrictSide side, InstrumentKey instrument)
        {
            Side = side;
            // SerialNumber and SoftwareRevision each pair a string-resource key as the label with
            // the raw instrument value as Description.
            SerialNumber = new()
            {
                LabelKey = "String.FirmwareUpdater.SerialNumber",
                Description = instrument.SerialNumber,
            };

            IsDemoFlexInstrument = instrument.IsDemoFlexInstrument;

            FamilyName = instrument.Family.Name;
            // StyleId and PricePoint both come from InstrumentId, through Style and ProductModel,
            // while FamilyName comes from the Family object instead.
            StyleId = instrument.InstrumentId.Style();
            PricePoint = instrument.InstrumentId.ProductModel();

            SoftwareRevision = new()
            {
                LabelKey = "String.DemoManager.FirmwareVersion",
                Description = instrument.SoftwareRevision,
            };
        }

        /// <summary>
        /// Each property keeps its value in the base class's backing store through GetBackingValue
        /// and SetBackingValue rather than in a field of this class.
        /// </summary>
        public StrictSide Side
        {
            get => GetBackingValue<StrictSide>();
            set => SetBackingValue(value);
        }

        public UIDataItem SerialNumber
        {
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }

        public UIDataItem SoftwareRevision
        {
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }

        public string FamilyName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }
        public string StyleId
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }
        public bool IsDemoFlexInstrument
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
        public string PricePoint
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

    }
}
