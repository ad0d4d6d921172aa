using System;

namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions
{
    ///<inheritdoc />
    public class CrossBarInfo : ICrossBarInfo
    {
        ///<inheritdoc />
        public Version HiidVersion { get; set; }

        ///<inheritdoc />
        public string ReaderName { get; set; }

        ///<inheritdoc />
        public string WriterName { get; set; }

        ///<inheritdoc />
        public string DotNetFunctionName { get; set; }

        ///<inheritdoc />
        public int PlatformTargetUid { get; set; }
    }
}
