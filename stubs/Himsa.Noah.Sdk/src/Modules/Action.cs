// Stand-in for the HIMSA Noah SDK (Himsa.Noah.Modules): an action (a stored record of a module) with its data blobs.
using System;
using System.Collections.Generic;

namespace Himsa.Noah.Modules
{
    public sealed class Action
    {
        private byte[] publicData;
        private byte[] privateData;
        private FastView fastView;

        public Action()
        {
            ActionGUID = Guid.NewGuid();
            CreateDate = DateTime.Now;
            Parent = new List<Action>();
        }

        public int Id { get; internal set; }
        public Guid ActionGUID { get; private set; }
        public DateTime ActionGroup { get; set; }
        public DateTime CreateDate { get; private set; }
        public DateTime LastModifiedDate { get; internal set; }
        public int ModuleId { get; internal set; }
        public short DeviceType { get; set; }
        public bool Hidden { get; set; }
        public string Description { get; set; }
        public DataType DataType { get; set; }
        public int[] ReferencedActions { get; set; }

        /// <summary>
        /// Earlier versions of this action, newest first.
        /// </summary>
        public List<Action> Parent { get; }

        internal Action CopiedFrom { get; private set; }

        public byte[] GetPublicData() => publicData;

        public void SetPublicData(byte[] data) => publicData = data;

        public byte[] GetPrivateData() => privateData;

        public void SetPrivateData(byte[] data) => privateData = data;

        public FastView GetFastView() => fastView ?? new FastView();

        public void SetFastView(FastView value) => fastView = value;

        /// <summary>
        /// An unsaved copy; saving it replaces this action.
        /// </summary>
        public Action Copy()
        {
            var copy = new Action
            {
                ActionGroup = ActionGroup,
                DeviceType = DeviceType,
                Hidden = Hidden,
                Description = Description,
                DataType = DataType == null ? null : new DataType { Code = DataType.Code, Format = DataType.Format, FormatExt = DataType.FormatExt },
                ReferencedActions = ReferencedActions == null ? null : (int[])ReferencedActions.Clone(),
                publicData = publicData,
                privateData = privateData,
                fastView = fastView,
                ActionGUID = ActionGUID,
                CopiedFrom = this,
            };
            copy.Parent.AddRange(Parent);
            return copy;
        }

        /// <summary>
        /// The host converts public data through the data converters installed for the format; the
        /// stand-in host has none, so only the action's own format can be asked for.
        /// </summary>
        public Action ConvertData(short format)
        {
            if (DataType == null || DataType.Format != format)
            {
                throw new NotSupportedException($"No data converter is installed for format {format}.");
            }

            var converted = Copy();
            converted.CopiedFrom = null;
            converted.Id = Id;
            converted.ModuleId = ModuleId;
            converted.CreateDate = CreateDate;
            converted.LastModifiedDate = LastModifiedDate;
            return converted;
        }
    }

    public sealed class DataType
    {
        public short Code { get; set; }
        public short Format { get; set; }
        public short FormatExt { get; set; }
    }

    public enum FastViewDataFormat
    {
        Unknown = 0,
        Pdf = 1,
        Rtf = 2,
        Jpg = 3,
    }

    public sealed class FastView
    {
        public FastViewDataFormat Format { get; set; }
        public byte[] Data { get; set; }
    }
}
