using Galmeria.Phoenix.DataDictionary;
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    /// <summary>
    /// Base structure for all FineTuningAssistantManager events that relate to the operation of 
    /// a Solution.
    /// One such event should be recorded in UsageLogging when a Fine Tuning Solution is undone 
    /// or applied.
    /// </summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public abstract class  FineTuningAssistantManagerSolutionEventBase : UsageLoggingEventBase
    {
        /// <summary>
        /// Session identifier for the session on which the fine tuning solution will be applied.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public string SessionId { get; set; }

        /// <summary>
        /// Identifies the location of the fine tuning solution.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public FineTuningAssistantPath FineTuningAssistantPath { get; }

        /// <summary>
        /// SessionId and FineTuningAssistantPath together identify which fitting the logged actions
        /// changed, because a Locator alone does not.
        /// </summary>
        public FineTuningAssistantManagerSolutionEventBase(string sessionId, FineTuningAssistantPath fineTuningAssistantPath)
        {
            SessionId = sessionId;
            FineTuningAssistantPath = fineTuningAssistantPath;
        }
    }

    /// <summary>
    /// This UsageLoggingEvent is produced by the FineTuningAssistantManager when Matrix actions 
    /// are applied.
    /// </summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class FineTuningAssistantManagerSolutionMatrixActionsEvent : FineTuningAssistantManagerSolutionEventBase
    {
        /// <summary>
        /// The version of the Event Log Configuration.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

        /// <summary>
        /// Each entry is one applied matrix trimmer action; the Locator is stored as a string so it
        /// can be serialized.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public FineTuningAssistantUsageLoggingMatrixAction[] MatrixActions { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sessionId">Session identifier for the session on which the fine tuning solution will be applied.</param>
        /// <param name="fineTuningAssistantPath">Identifies the location of the fine tuning solution in <see cref="SpecificationHandlerManagerSessionData"/>.</param>
        /// <param name="matrixActions">An array of applied matrix solutions.</param>
        public FineTuningAssistantManagerSolutionMatrixActionsEvent(string sessionId, FineTuningAssistantPath fineTuningAssistantPath, FineTuningAssistantUsageLoggingMatrixAction[] matrixActions) : base(sessionId, fineTuningAssistantPath)
        {
            MatrixActions = matrixActions;
        }
    }

    /// <summary>
    /// This UsageLoggingEvent is produced by the FineTuningAssistantManager when string (value) actions 
    /// are applied.
    /// </summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class FineTuningAssistantManagerSolutionStringActionsEvent : FineTuningAssistantManagerSolutionEventBase
    {
        /// <summary>
        /// The version of the Event Log Configuration.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

        /// <summary>
        /// One entry for each applied value action, holding the target locator and the value that
        /// was set.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public FineTuningAssistantUsageLoggingAction[] TrimmerActions { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sessionId">Session identifier for the session on which the fine tuning solution will be applied.</param>
        /// <param name="fineTuningAssistantPath">Identifies the location of the fine tuning solution in <see cref="SpecificationHandlerManagerSessionData"/>.</param>
        /// <param name="trimmerActions">An array of applied string (value) actions.</param>
        public FineTuningAssistantManagerSolutionStringActionsEvent(string sessionId, FineTuningAssistantPath fineTuningAssistantPath, FineTuningAssistantUsageLoggingAction[] trimmerActions) : base(sessionId, fineTuningAssistantPath)
        {
            TrimmerActions = trimmerActions;
        }
    }

    /// <summary>
    /// Serialized form of a single value action for usage logging. Only members marked DataMember
    /// are part of the contract, so renaming or dropping them changes the logged schema.
    /// </summary>
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [DataContract]
    public class FineTuningAssistantUsageLoggingAction
    {
        /// <summary>
        /// Locator of the trimmer value dataitem that was modified.
        /// Parse the string with <see cref="Locator.TryParse(string)"/> to build a new Locator instance.
        /// It should be noted that the Locator does not uniquely identify a fitting that was modified, but
        /// the <see cref="FineTuningAssistantManagerSolutionStringActionsEvent.FineTuningAssistantPath"/> does together with the locator.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "21.2")]
        public string Locator { get; set; }

        /// <summary>
        /// Value that the dataitem is set to.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "21.2")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Serialized form of a matrix action for usage logging. Delta is indexed [0 or 1][level], so
    /// its inner lengths must match the length of Levels.
    /// </summary>
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [DataContract]
    public class FineTuningAssistantUsageLoggingMatrixAction
    {
        /// <summary>
        /// Locator of the Matrix that was modified
        /// Parse the string with <see cref="Locator.TryParse(string)"/> to build a new Locator instance.
        /// It should be noted that the Locator does not uniquely identify a fitting that was modified, but
        /// the <see cref="FineTuningAssistantManagerSolutionStringActionsEvent.FineTuningAssistantPath"/> does together with the locator.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "21.2")]
        public string Locator { get; set; }

        /// <summary>
        /// The applied delta, a double[2][n], where n corresponds to the number <see cref="Levels"/>.
        ///  Where index [0][x] are delta values for LevelsOfFrequencies and index [1][x] are delta values for CrossoverFrequencies at level x.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "21.2")]
        public double[][]? Delta { get; set; }

        /// <summary>
        /// An array of Level identifiers.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "21.2")]
        public double[]? Levels { get; set; }

        /// <summary>
        /// An array of frequencies at <see cref="Levels"/>.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "21.2")]
        public double[]? Frequencies { get; set; }

        /// <summary>
        /// An array of cross-over frequencies at <see cref="Levels"/>.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "21.2")]
        public double[]? CrossoverFrequencies { get; set; }
    }
}
