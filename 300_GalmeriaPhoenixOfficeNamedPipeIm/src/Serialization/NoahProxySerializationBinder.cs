/*
 * Maps the assembly and type names read from serialized JSON back to concrete types, so
 * Newtonsoft.Json can rebuild the IMC data classes, the Dto classes and a few ModuleApi types. The
 * constructor fills two lookup tables keyed by each type's full name. BindToType picks a table by
 * assembly name, resolves a fixed set of core-library types itself and hands generic List names to
 * ResolveListType. Any name that no branch recognises raises an exception; the base binder's own
 * lookup is never called.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using Himsa.IMC2.DataDefinitions;
using Newtonsoft.Json.Serialization;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Serialization;

/// <summary>
/// Class that is need for to be able to serialize and deserialize Imc Data
/// </summary>
public class NoahProxySerializationBinder : DefaultSerializationBinder
{
	/// <summary>
	/// Keyed by Type.FullName and shared by the IMC2DataDefinitions and
	/// Phoenix.Office.NamedPipeImcProxy assembly names, so a listed type resolves under either
	/// assembly name.
	/// </summary>
	private readonly Dictionary<string, Type> knownImcAndNoahProxyTypes;
	/// <summary>
	/// Consulted only for the Phoenix.ModuleApiInterface assembly name; it holds three ModuleApi
	/// types.
	/// </summary>
	private readonly Dictionary<string, Type> knownModuleApiInterfaceTypes;
	/// <summary>
	/// TypeName is greedy, so the split falls at the last ", " inside the brackets:
	/// "[[Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto.ProtocolDto,
	/// Phoenix.Office.NamedPipeImcProxy]]" gives that full type name and assembly name, while a
	/// name with version or culture parts after the assembly moves those parts into the groups, and
	/// the lookup then fails.
	/// </summary>
	private readonly Regex listInternalTypeRegex = new Regex(@"\[\[(?<TypeName>.+)?, (?<AssemblyName>.+)?\]\]");
	/// <summary>
	/// Open List&lt;&gt; definition that ResolveListType closes over the resolved element type.
	/// </summary>
	private readonly Type genericListType = typeof(List<>);

	/// <summary>
	/// Array entries such as SignalProperty[] are keyed by a FullName ending in "[]", so an array
	/// of a listed class binds only if the array type itself has an entry.
	/// </summary>
	public NoahProxySerializationBinder()
	{
		knownImcAndNoahProxyTypes = new Dictionary<string, Type>
		{
			// IMC enums
			{ typeof(IMCCommandEnum).FullName!, typeof(IMCCommandEnum) },
			{ typeof(IMC2RetParam).FullName!, typeof(IMC2RetParam) },
			{ typeof(TPointStatus).FullName!, typeof(TPointStatus) },
			{ typeof(TFittingRule).FullName!, typeof(TFittingRule) },
			{ typeof(IMC2CmdParamProtocolNo).FullName!, typeof(IMC2CmdParamProtocolNo) },
			{ typeof(ShowMode).FullName!, typeof(ShowMode) },
			{ typeof(SubSystemPrepareSystem).FullName!, typeof(SubSystemPrepareSystem) },
			{ typeof(ShowModePrepareSystem).FullName!, typeof(ShowModePrepareSystem) },
			{ typeof(ModulePosition).FullName!, typeof(ModulePosition) },
			{ typeof(TSignalType).FullName!, typeof(TSignalType) },
			{ typeof(TVocalEffort).FullName!, typeof(TVocalEffort) },
			{ typeof(TAveragingType).FullName!, typeof(TAveragingType) },
			{ typeof(TSide).FullName!, typeof(TSide) },
			{ typeof(TMLECorrection).FullName!, typeof(TMLECorrection) },
			{ typeof(TMeasurementType).FullName!, typeof(TMeasurementType) },
			{ typeof(TSignalLevel).FullName!, typeof(TSignalLevel) },
			{ typeof(TMeasurementMode).FullName!, typeof(TMeasurementMode) },
			{ typeof(TMeasurementCalibrationMode).FullName!, typeof(TMeasurementCalibrationMode) },
			{ typeof(TCouplerType).FullName!, typeof(TCouplerType) },
			{ typeof(TCouplerAdapter).FullName!, typeof(TCouplerAdapter) },
			{ typeof(TEarPiece).FullName!, typeof(TEarPiece) },
			{ typeof(TTransducerType).FullName!, typeof(TTransducerType) },
			{ typeof(TSignalOutput).FullName!, typeof(TSignalOutput) },
			{ typeof(TReferenceMicrophonePosition).FullName!, typeof(TReferenceMicrophonePosition) },
			{ typeof(TCurveTypeCode).FullName!, typeof(TCurveTypeCode) },
			{ typeof(THearingAidType).FullName!, typeof(THearingAidType) },
			{ typeof(IMCErrorType).FullName!, typeof(IMCErrorType) },
			{ typeof(DataReadyType).FullName!, typeof(DataReadyType) },
			{ typeof(TargetEventType).FullName!, typeof(TargetEventType) },
			{ typeof(TMeasurementResolution).FullName!, typeof(TMeasurementResolution) },
			{ typeof(TMeasurementIdentification).FullName!, typeof(TMeasurementIdentification) },

			// IMC Classes
			{ typeof(ShowModuleEX).FullName!, typeof(ShowModuleEX) },
			{ typeof(SignalProperty).FullName!, typeof(SignalProperty) },
			{ typeof(MeasurementConditions).FullName!, typeof(MeasurementConditions) },
			{ typeof(TargetConditions).FullName!, typeof(TargetConditions) },
			{ typeof(TargetCurve).FullName!, typeof(TargetCurve) },
			{ typeof(MeasurementTypes).FullName!, typeof(MeasurementTypes) },
			{ typeof(ProbeCalibration).FullName!, typeof(ProbeCalibration) },
			{ typeof(PrepareSystem).FullName!, typeof(PrepareSystem) },
			{ typeof(ShowModule).FullName!, typeof(ShowModule) },
			{ typeof(SoundLevel).FullName!, typeof(SoundLevel) },
			{ typeof(DataReady).FullName!, typeof(DataReady) },
			{ typeof(TargetData).FullName!, typeof(TargetData) },
			{ typeof(ErrorInfo).FullName!, typeof(ErrorInfo) },
			{ typeof(TargetPoint).FullName!, typeof(TargetPoint) },
			{ typeof(MeasurementPoint).FullName!, typeof(MeasurementPoint) },
			{ typeof(ClearCurves).FullName!, typeof(ClearCurves) },
			{ typeof(CouplerCodes).FullName!, typeof(CouplerCodes) },
			{ typeof(SignalProperties).FullName!, typeof(SignalProperties) },
			{ typeof(SignalProperty[]).FullName!, typeof(SignalProperty[]) },
			{ typeof(TMeasurementType[]).FullName!, typeof(TMeasurementType[]) },
			{ typeof(MeasurementPoint[]).FullName!, typeof(MeasurementPoint[]) },
			{ typeof(TargetPoint[]).FullName!, typeof(TargetPoint[]) },

			// Noah Proxy Classes
			{ typeof(Dto.CommandDto).FullName!, typeof(Dto.CommandDto) },
			{ typeof(Dto.PatientDto).FullName!, typeof(Dto.PatientDto) },
			{ typeof(Dto.UserDto).FullName!, typeof(Dto.UserDto) },
			{ typeof(Dto.ActionDto).FullName!, typeof(Dto.ActionDto) },
			{ typeof(Dto.ConvertedActionDto).FullName!, typeof(Dto.ConvertedActionDto) },
			{ typeof(Dto.DataTypeDto).FullName!, typeof(Dto.DataTypeDto) },
			{ typeof(Dto.FastViewDto).FullName!, typeof(Dto.FastViewDto) },
			{ typeof(Dto.SessionDto).FullName!, typeof(Dto.SessionDto) },
			{ typeof(Dto.ImcInputDto).FullName!, typeof(Dto.ImcInputDto) },
			{ typeof(Dto.ImcOutputDto).FullName!, typeof(Dto.ImcOutputDto) },
			{ typeof(Dto.NoahPropertiesDto).FullName!, typeof(Dto.NoahPropertiesDto) },
			{ typeof(Dto.NoahVersionDto).FullName!, typeof(Dto.NoahVersionDto) },
			{ typeof(Dto.ModuleDto).FullName!, typeof(Dto.ModuleDto) },
			{ typeof(Dto.ProtocolDto).FullName!, typeof(Dto.ProtocolDto) },
			{ typeof(Dto.NoahNotificationEventArgsDto).FullName!, typeof(Dto.NoahNotificationEventArgsDto) },
			{ typeof(Dto.NewActionDto).FullName!, typeof(Dto.NewActionDto) },
			{ typeof(Dto.ProtocolDto[]).FullName!, typeof(Dto.ProtocolDto[]) },
		};

		// Adding another ModuleApi type to the accepted set needs an entry here.
		knownModuleApiInterfaceTypes = new Dictionary<string, Type>
		{
			{ typeof(ModuleApi.NoahFastViewDataFormat).FullName!, typeof(ModuleApi.NoahFastViewDataFormat) },
			{ typeof(ModuleApi.NoahNotificationEventArgs).FullName!, typeof(ModuleApi.NoahNotificationEventArgs) },
			{ typeof(ModuleApi.SetPatientByInfoResult).FullName!, typeof(ModuleApi.SetPatientByInfoResult) },
		};
	}

	/// <summary>
	/// Newtonsoft.Json calls this with the two halves of a type name read from the JSON.
	/// assemblyName is compared as an exact string, so a name that carries version or culture text
	/// matches no branch and reaches the final throw.
	/// </summary>
	public override Type BindToType(string assemblyName, string typeName)
	{
		// Both assembly names share one table, so the same full type name resolves whichever of
		// the two is given.
		if (assemblyName == "IMC2DataDefinitions" ||
		    assemblyName == "Phoenix.Office.NamedPipeImcProxy")
		{
			// Imc classes + Noah proxy classes
			return knownImcAndNoahProxyTypes.ContainsKey(typeName) ? knownImcAndNoahProxyTypes[typeName] : throw ThrowException("IMC2DataDefinitions", typeName);
		}

		if (assemblyName == "Phoenix.ModuleApiInterface")
		{
			return knownModuleApiInterfaceTypes.ContainsKey(typeName) ? knownModuleApiInterfaceTypes[typeName] : throw ThrowException(assemblyName, typeName);
		}

		// Accepts both the .NET Framework core assembly name mscorlib and the .NET Core name
		// System.Private.CoreLib, so core types written by either runtime bind.
		if (assemblyName == "mscorlib" || assemblyName == "System.Private.CoreLib")
		{
			// list
			if (typeName.StartsWith("System.Collections.Generic.List`1[["))
			{
				// Generic list names are recognised by prefix and resolved from their element
				// type; every other core name must match the switch below exactly.
				return ResolveListType(assemblyName, typeName);
			}

			// Only the listed core types bind; for example System.Int64 or System.Double falls to
			// the default arm and throws. The ReadOnlyCollection entry matches only when its
			// element's assembly is written as Phoenix.Office.NamedPipeImcProxy, and
			// Dictionary<string, object> is listed under both core assembly spellings inside the
			// brackets.
			return typeName switch
			{
				"System.Object" => typeof(object),
				"System.String" => typeof(string),
				"System.DateTime" => typeof(DateTime),
				"System.Boolean" => typeof(bool),
				"System.Int32" => typeof(int),
				"System.Int16" => typeof(short),
				"System.IntPtr" => typeof(IntPtr),
				"System.Int32[]" => typeof(int[]),
				"System.Byte[]" => typeof(byte[]),
				"System.Collections.ObjectModel.ReadOnlyCollection`1[[Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto.ActionDto, Phoenix.Office.NamedPipeImcProxy]]" => typeof(System.Collections.ObjectModel.ReadOnlyCollection<Dto.ActionDto>),
				"System.Collections.Generic.Dictionary`2[[System.String, mscorlib],[System.Object, mscorlib]]" => typeof(Dictionary<string, object>),
				"System.Collections.Generic.Dictionary`2[[System.String, System.Private.CoreLib],[System.Object, System.Private.CoreLib]]" => typeof(Dictionary<string, object>),
				_ => throw ThrowException(assemblyName, typeName),
			};
		}

		// Reached for any assembly name that none of the branches above handles.
		throw ThrowException(assemblyName, typeName);
	}

	/// <summary>
	/// Builds List&lt;T&gt; only when the element type is in knownImcAndNoahProxyTypes; lists of
	/// core types such as List&lt;string&gt; reach the throw.
	/// </summary>
	private Type ResolveListType(string assemblyName, string typeName)
	{
		// Only the first bracketed generic argument is inspected, which is the only argument
		// List`1 has.
		var match = listInternalTypeRegex.Match(typeName);
		if (!match.Success)
		{
			throw ThrowException(assemblyName, typeName);
		}

		string internalTypeName = match.Groups["TypeName"].Value;
		string internalAssemblyName = match.Groups["AssemblyName"].Value;

		// The element's assembly must be one of the two names that share
		// knownImcAndNoahProxyTypes, and its full type name must be a key there.
		if (internalAssemblyName == "IMC2DataDefinitions" || internalAssemblyName == "Phoenix.Office.NamedPipeImcProxy")
		{
			if (knownImcAndNoahProxyTypes.ContainsKey(internalTypeName))
			{
				var internalType = knownImcAndNoahProxyTypes[internalTypeName];
				return genericListType.MakeGenericType(internalType);
			}
		}

		// Reached when the element's assembly is a different name or its type name is not a key.
		throw ThrowException(assemblyName, typeName);
	}

	/// <summary>
	/// Returns rather than throws the exception; callers write throw ThrowException(...), which
	/// also works inside the ?: and switch expressions above.
	/// </summary>
	private static Exception ThrowException(string assemblyName, string typeName) => new Exception($"The type {typeName} from assembly {assemblyName} was not found in serialization binder");
}
