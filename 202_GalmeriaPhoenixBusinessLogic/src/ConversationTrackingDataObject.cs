using System;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// This is just a wrapper class around the <see cref="ConversationTracking"/> class
    /// so that it can be put in the session and in the BusinessLogicSharedTypes (to be able to be used in the DataLogging). Also
    /// added property to store session start date to be able to check if we should continue with <see cref="ConversationTracking"/>
    /// after upload instrument data has beeen completed (ensure stopping of MemoryDataManager before upload instrument data).
    /// </summary>
    public sealed class ConversationTrackingDataObject : IGenericDataObject
    {
        /// <param name="conversationTracking"></param>
        /// <param name="sessionStartDate">sessionStartDate is sut time.</param>
        public ConversationTrackingDataObject(ConversationTracking conversationTracking, DateTime sessionStartDate){
            // Neither argument is checked, so a null tracking object is stored here and only fails
            // later when Copy is called.
            this.ConversationTracking = conversationTracking;
            this.SessionStartDate = sessionStartDate;
        }

        /// <summary>
        /// Gets the conversation tracking.
        /// </summary>
        /// <value>The conversation tracking.</value>
        public ConversationTracking ConversationTracking { get; }
        
        /// <summary>
        /// Kept alongside the tracking object so a caller can decide after an instrument upload
        /// whether tracking belongs to the same session.
        /// </summary>
        public DateTime SessionStartDate { get; }
        
        public IGenericDataObject Copy()
        {
            // Copy dereferences ConversationTracking, so it throws when the instance was built
            // with null.
            return new ConversationTrackingDataObject(ConversationTracking.Copy(), SessionStartDate);
        }
    }
}
