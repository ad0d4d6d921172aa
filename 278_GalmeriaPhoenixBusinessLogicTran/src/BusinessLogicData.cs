using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    [DataContract]
    [Serializable]
    public class BusinessLogicData
    {
        /// <summary>
        /// Seven entries, one version byte per block.
        /// </summary>
        public static readonly byte[] BlockVersion = new byte[7];

        /// <summary>
        /// Indicates whether acoustics are verified in fitting.
        /// </summary>
        [DataMember]
        public bool AcousticsVerified { get; set; }

        /// <summary>
        /// From fitting software.
        /// </summary>
        [DataMember]
        public IEnumerable<string> FittingRationals { get; set; }

        /// <summary>
        /// From fitting software.
        /// </summary>
        [DataMember]
        public SoftwareVersion FittingSoftwareVersion { get; set; }

        /// <summary>
        /// Data part with audiogram information in BusinessLogic
        /// </summary>
        [DataMember]
        public BusinessLogicDataAudiograms Audiogram { get; set; }

        /// <summary>
        /// Data part with RealEar information in BusinessLogic
        /// </summary>
        [DataMember]
        public BusinessLogicDataRealEar RealEarData { get; set; }

        /// <summary>
        /// Data part with InSituAudiometry information in BusinessLogic
        /// </summary>
        [DataMember]
        public BusinessLogicDataInSituAudiometry InSituData { get; set; }

        /// <summary>
        /// Data part with AdaptationManagement information in BusinessLogic.
        /// </summary>
        [DataMember]
        public BusinessLogicDataAdaptationManagement AdaptationManagement { get; set; }

        /// <summary>
        /// Data part with has SSD in BusinessLogic.
        /// </summary>
        [DataMember]
        public BusinessLogicDataHasSSD HasSSDData { get; set; }

        /// <summary>
        /// Data part with is bone conduction excluded in BusinessLogic.
        /// </summary>
        [DataMember]
        public BusinessLogicDataIsBCAudiogramExcluded IsBCAudiogramExcluded { get; set; }

        /// <summary>
        /// Read and written only in block index 6.
        /// </summary>
        [DataMember]
        public BusinessLogicDataAudibleContrastThreshold AudibleContrastThreshold { get; set; }

        /// <summary>
        /// Gets the number of SelfFit Binary blocks required to hold all data.
        /// </summary>
        /// <returns>Count > 0</returns>
        public int RequestNumberOfBlocks()
        {
            //we must return a minimum of 1
            var blockCount = 1;
            // The result is the largest block number any present part needs, never below 1; absent
            // parts add nothing.
            if (Audiogram != null)
            {
                blockCount = Math.Max(blockCount, Audiogram.HighestBlockNumber);
            }

            if (RealEarData != null)
            {
                blockCount = Math.Max(blockCount, RealEarData.HighestBlockNumber);
            }

            if (InSituData != null)
            {
                blockCount = Math.Max(blockCount, InSituData.HighestBlockNumber);
            }

            if (AdaptationManagement != null)
            {
                blockCount = Math.Max(blockCount, AdaptationManagement.HighestBlockNumber);
            }

            if (HasSSDData != null)
            {
                blockCount = Math.Max(blockCount, HasSSDData.HighestBlockNumber);
            }

            if (IsBCAudiogramExcluded != null)
            {
                blockCount = Math.Max(blockCount, IsBCAudiogramExcluded.HighestBlockNumber);
            }

            if (this.AudibleContrastThreshold != null)
            {
                // The count is static, so any present value needs 7 blocks.
                blockCount = Math.Max(blockCount, BusinessLogicDataAudibleContrastThreshold.HighestBlockNumber);
            }

            return blockCount;
        }
    }
}
