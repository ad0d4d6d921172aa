/*
 * Holds a method name, a sampling type and a session index, and formats them as one line of text.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;internal class UtlOperationSpecification{public UtlOperationSpecification(string methodName,int samplingType,int samplingParameter){MethodName=methodName;SamplingType=samplingType;SamplingParameter=samplingParameter;}internal string MethodName{get;set;}internal int SamplingType{get;set;}internal int SamplingParameter{get;set;}public override string ToString(){var sType="DailySession";switch(SamplingType){case 1:sType="MonthlySession";break;case 2:sType="LastSession";break;}

// Type 1 prints MonthlySession, type 2 prints LastSession, and any other value keeps DailySession,
// so type 7 reads as DailySession.
return $"Utl method: {MethodName} Type: {sType} Session Index {SamplingParameter}";}}
