/*
 * Stores named data objects per side in a session's temporary data, reads a patient's most recent
 * consent of a given type, and clears conversation-tracking values. SaveTemporaryData creates the
 * side container on demand and replaces any entry with the same name. RemoveTemporaryDataLogging
 * removes entries named "ConversationTracking" from every side. The class keeps no state of its
 * own beyond the logger, which may be null.
 */
using System.Linq;using Galmeria.Phoenix.ApplicationService.LoggingService;using Galmeria.Phoenix.BusinessLogic;using Galmeria.Phoenix.Composition;namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;[Export(typeof (ITemporaryDataLoggingStorage), IsSingleton=true)]public sealed class TemporaryDataLoggingStorage:ITemporaryDataLoggingStorage,ILoggable{[ImportingConstructor]public TemporaryDataLoggingStorage([System.Runtime.InteropServices.OptionalAttribute][System.Runtime.InteropServices.DefaultParameterValueAttribute(null)]ILogging<DataLoggingTransformation>logging)=> Logging=logging;public ILogging Logging{get;}public bool IsConsentGiven<T>(ClinicalPatient clinicalPatient)where T:ClientConsentBase{if(clinicalPatient.ClientConsents==null){return false;}

// The newest consent wins: OrderByDescending on ConsentChanged puts the latest entry first. If no
// consent of type T exists, the result is false.
var cv = clinicalPatient.ClientConsents.OfType<T>().OrderByDescending(x => x.ConsentChanged).FirstOrDefault(); this.Log().Debug(cv != null? $"Conversation tracking consent {cv.ConsentGiven} on {cv.ConsentChanged}" : "No Conversation tracking consent found"); return cv?.ConsentGiven ?? false;}public void SaveTemporaryData(SessionData sessionData,StrictSide side,IGenericDataObject genericDataObject,string genericDataObjectName){var edbc=new GenericDataValue[]{new GenericDataValue{Data=genericDataObject,Name=genericDataObjectName}};var hiData = sessionData.TemporaryData.HiData ??= new Sideable<GenericHiData>(); if(!hiData.HasSide(side)){hiData.Assign(side,new GenericHiData());}if(hiData.Value(side).GeneralValues!=null){hiData.Value(side).GeneralValues=hiData.Value(side).GeneralValues!.Where(gn=>gn.Name!=genericDataObjectName).ToArray();}

// Filtering out the old entry before appending keeps names unique per side. Saving "A" twice
// leaves one "A" entry, holding the later object, at the end of the array.
hiData.Value(side).GeneralValues= (hiData.Value(side).GeneralValues == null)?edbc:hiData.Value(side).GeneralValues!.Concat(edbc).ToArray();}public void ResetConversationActivityData(MemoryDataManager.ConversationTracking conversationTracking){
// Only the six speech counters are set to zero; the tracking object itself is kept.
conversationTracking.SimpleSpeechFull=0;conversationTracking.ModerateSpeechFull=0;conversationTracking.ComplexSpeechFull=0;
conversationTracking.SimpleSpeechEnv=0;
conversationTracking.ModerateSpeechEnv=0;
// When no per-side data exists, there is nothing to strip, so the method does nothing.
conversationTracking.ComplexSpeechEnv=0;}public void RemoveTemporaryDataLogging(GenericSystemData genericSystemData){if(genericSystemData.HiData==null){return;}

foreach(StrictSide side in genericSystemData.HiData.StrictSides()){
// Sides with null data or no values are skipped.
var hiData = genericSystemData.HiData.Value(side); if(hiData?.GeneralValues!=null){hiData.GeneralValues=hiData.GeneralValues.Where(genericDataValue=>genericDataValue.Name!="ConversationTracking").ToArray();}}}}
