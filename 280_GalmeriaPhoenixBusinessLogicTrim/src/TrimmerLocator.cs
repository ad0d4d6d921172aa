/*
 * Builds a fixed table of locators that address hearing-instrument settings by five parts: system
 * part, side, program slot, unit and setting name. The static constructor runs once, before the
 * type is first used. It fills the inherited Cache, keying each prebuilt instance by a
 * backslash-separated path whose segments always appear in the order SystemPart, Side,
 * ProgramSlot, Unit, Name. A "*" in a path, or a segment left out of it, both become null in the
 * matching constructor argument. The five serializable properties read the inherited fields back.
 * GetProgram turns program-slot text into a ProgramSlot value, or throws when the text is not
 * recognised.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

/// <summary>
/// Marks the type for data-contract serialization. Only the five properties tagged DataMember below
/// are written or read, under their property names: Scope, Side, ProgramSlot, Unit and Name.
/// </summary>
[DataContract]
public sealed class TrimmerLocator : Locator<ProgramSlot, TrimmerLocator>
{
   /// <summary>
   /// The runtime calls this once per application domain, before the first instance is made or the
   /// first static member of TrimmerLocator is touched. Reading a static member through the base
   /// type alone does not trigger it. So code that reads Cache only through Locator&lt;ProgramSlot,
   /// TrimmerLocator&gt;, without having used TrimmerLocator first, may run before these entries
   /// exist. Each line writes through the Cache indexer, so each path text names one prebuilt
   /// locator.
   /// </summary>
   static TrimmerLocator()
   {
      // In C# source each "\\" is one backslash character at run time. So this key is the text
      // SystemPart=HearingInstrument\Side=*\ProgramSlot=*\Unit=FrequencyLowering\Name=FrequencyLoweringEnable.
      // Both "*" segments become null arguments, giving (HearingInstrument, null, null,
      // "FrequencyLowering", "FrequencyLoweringEnable"). The constructor's side and programSlot
      // parameters are nullable for this reason.
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=FrequencyLowering\\Name=FrequencyLoweringEnable"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "FrequencyLowering", "FrequencyLoweringEnable");
      // The Gain entries in this side-and-program wildcard group share the unit text "Gain" and
      // differ only in name. Each pairs with a Left and a Right Program1 entry further down that
      // carries the same unit and name but a concrete side and program.
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Gain\\Name=CollapsedGain"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Gain", "CollapsedGain");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Gain\\Name=Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Gain", "Compression");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Gain\\Name=Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Gain", "Gain");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Gain\\Name=Headroom"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Gain", "Headroom");
      // This NoiseSuppression name sits under HearingInstrument. The other NoiseSuppression
      // entries, from the WholeSystem block onward, use SystemPart.WholeSystem, so the same unit
      // appears under both system parts with different names.
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=NoiseSuppression\\Name=SideableBeamFormerPattern"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "NoiseSuppression", "SideableBeamFormerPattern");
      // The Tinnitus entries here all keep side and program as null. The only Tinnitus entries
      // with a concrete program are in the WholeSystem Program1 block.
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=Collapsed16ShapingLevel"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "Collapsed16ShapingLevel");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=Collapsed3ShapingLevel"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "Collapsed3ShapingLevel");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=Collapsed6ShapingLevel"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "Collapsed6ShapingLevel");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=CollapsedFilterSettingsStore"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "CollapsedFilterSettingsStore");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=FilterSettingsStore"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "FilterSettingsStore");
      // Names are stored exactly as written, with their casing. Any later comparison of unit or
      // name text against these values depends on that exact spelling.
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=MaxWearingTime"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "MaxWearingTime");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=MaxWearingTimeMaxVC"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "MaxWearingTimeMaxVC");
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=Tinnitus\\Name=OverallVolume"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Tinnitus", "OverallVolume");
      // ReserveGain also has side-specific Program1 keys in both the Left and the Right blocks. So
      // a lookup by exact path text can reach either the wildcard entry or a concrete one,
      // depending on the text it builds.
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=VolumeControl\\Name=ReserveGain"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "VolumeControl", "ReserveGain");
      // Here the program is concrete while the name is "*", so the last constructor argument is
      // null and unit is the only name-level detail. The type is written out as
      // Galmeria.Phoenix.BusinessLogic.ProgramSlot because, inside this class, the bare name
      // ProgramSlot binds to the instance property of the same name. Its type is ProgramSlot?, not
      // ProgramSlot, so C# cannot fall back to the type. In this static context the bare name
      // would not compile.
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=Program1\\Unit=Gain\\Name=*"] = new TrimmerLocator(SystemPart.HearingInstrument, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", null);
      Cache["SystemPart=HearingInstrument\\Side=*\\ProgramSlot=Program1\\Unit=SoundPerception\\Name=*"] = new TrimmerLocator(SystemPart.HearingInstrument, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "SoundPerception", null);
      // This key has no ProgramSlot segment at all, yet it also passes null for the program, just
      // as the "ProgramSlot=*" keys do. With the name also "*", this instance holds only system
      // part and unit: (HearingInstrument, null, null, "AdaptationManager", null).
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=AdaptationManager\\Name=*"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "AdaptationManager", null);
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=AuxDetection\\Name=*"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "AuxDetection", null);
      // This key and the one without any Side segment, further down, construct locators with
      // identical values: (HearingInstrument, null, null, "AuxDetection",
      // "AssignAutoPhoneProgram"). Only the key text tells them apart, since "*" and an absent
      // segment both become null.
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=AuxDetection\\Name=AssignAutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "AuxDetection", "AssignAutoPhoneProgram");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=AuxDetection\\Name=AutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "AuxDetection", "AutoPhoneProgram");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=Cros\\Name=CrosSourceMixing"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Cros", "CrosSourceMixing");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=Cros\\Name=CrosStreamBalance"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "Cros", "CrosStreamBalance");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=DataLoggingAndLearning\\Name=DataLoggingOnOff"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "DataLoggingAndLearning", "DataLoggingOnOff");
      // Among the side-specific entries, StartupBeepOnOff and VolumeControlOnOff have Right keys
      // but no Left keys. For the left side, this Side=* key and the one two lines down are the
      // entries that carry these unit and name pairs.
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=StartupBeepOnOff"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "IndicatorGeneral", "StartupBeepOnOff");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=IPhoneStream\\Name=GeneralLoudness"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "IPhoneStream", "GeneralLoudness");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=LocalControl\\Name=VolumeControlOnOff"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "LocalControl", "VolumeControlOnOff");
      // The three ProgramLabels entries are keyed only with a side wildcard and no program
      // segment. None of them names a side or a program explicitly.
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=ProgramLabels\\Name=LabelP1"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "ProgramLabels", "LabelP1");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=ProgramLabels\\Name=LabelPRemoteMic"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "ProgramLabels", "LabelPRemoteMic");
      Cache["SystemPart=HearingInstrument\\Side=*\\Unit=ProgramLabels\\Name=LabelPTV"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "ProgramLabels", "LabelPTV");
      // Start of the Left, Program1 block. Each key here has a concrete side and program, so every
      // constructor argument is non-null. The Right block further down repeats the same units and
      // names in the same order, with StrictSide.Right instead.
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=AntiFeedbackFMSwitch"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "AntiFeedbackFMSwitch");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=AntiFeedbackLimitGainMode"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "AntiFeedbackLimitGainMode");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitActionHi"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitActionHi");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitActionProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitActionProgram");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitModifier");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitSource"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitSource");
      // MTBalance is keyed per side under Program1. The similar AutoPhoneMTBalance is keyed only
      // in the group that has no Side segment, so the two names are reached through differently
      // shaped paths.
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=AuxDetection\\Name=MTBalance"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AuxDetection", "MTBalance");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=BiModal\\Name=FrequencyCutoffActive"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "FrequencyCutoffActive");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=BiModal\\Name=FrequencyCutoffBandBoundary"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "FrequencyCutoffBandBoundary");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=BiModal\\Name=FrequencyCutoffThreshold"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "FrequencyCutoffThreshold");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=BiModal\\Name=LowFrequencyEmphasis"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "LowFrequencyEmphasis");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=BiModal\\Name=OverallLoudness"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "OverallLoudness");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=FrequencyLowering\\Name=FrequencyLoweringEnable"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "FrequencyLowering", "FrequencyLoweringEnable");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=FrequencyLowering\\Name=HighFreqAttSrcBandBoundary"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "FrequencyLowering", "HighFreqAttSrcBandBoundary");
      // The Collapsed3, Collapsed6 and Collapsed16 entries each exist for Compression, Gain and
      // MPO. Each set also has an unnumbered Collapsed form. All share the unit "Gain" and differ
      // only in the name text.
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed16Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed16Compression");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed16Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed16Gain");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed16MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed16MPO");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed3Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed3Compression");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed3Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed3Gain");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed3MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed3MPO");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed6Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed6Compression");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed6Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed6Gain");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed6MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed6MPO");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedCompression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedCompression");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedGain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedGain");
      // STIG appears here in uppercase, while GainStigLimitedToFeedback, further down, uses mixed
      // case. The stored name keeps whichever spelling its key uses.
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedGainSTIG"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedGainSTIG");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedHeadroom"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedHeadroom");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedMPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedMPO");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Compression");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Gain");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=GainLimitedToFeedback"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainLimitedToFeedback");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=GainLimitedUnconditionally"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainLimitedUnconditionally");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=GainSTIG"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainSTIG");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=GainStigLimitedToFeedback"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainStigLimitedToFeedback");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=Headroom"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Headroom");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Gain\\Name=MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "MPO");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=SoundPerception\\Name=BrightnessPerception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "SoundPerception", "BrightnessPerception");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=SoundPerception\\Name=FullnessPerception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "SoundPerception", "FullnessPerception");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=SoundPerception\\Name=SoftSoundPerception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "SoundPerception", "SoftSoundPerception");
      // MPOLegalization is filed under the Technical unit, not Gain, even though its name matches
      // the Gain MPO entries. A lookup must use "Technical" to reach it.
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=Technical\\Name=MPOLegalization"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Technical", "MPOLegalization");
      Cache["SystemPart=HearingInstrument\\Side=Left\\ProgramSlot=Program1\\Unit=VolumeControl\\Name=ReserveGain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "VolumeControl", "ReserveGain");
      // Start of the Left side-level entries. These keys have no ProgramSlot segment, so each
      // passes null for the program while naming StrictSide.Left. The example here is
      // (HearingInstrument, Left, null, "AdaptationManager", "EndStep").
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AdaptationManager\\Name=EndStep"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AdaptationManager", "EndStep");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AdaptationManager\\Name=ManualStep"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AdaptationManager", "ManualStep");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AdaptationManager\\Name=Mode"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AdaptationManager", "Mode");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AdaptationManager\\Name=Progress"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AdaptationManager", "Progress");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AdaptationManager\\Name=RemainingDays"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AdaptationManager", "RemainingDays");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AdaptationManager\\Name=StartStep"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AdaptationManager", "StartStep");
      // These two AuxDetection names appear in three forms: with Side=*, with Left or Right, and
      // with no Side segment. Each form is its own key.
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AuxDetection\\Name=AssignAutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AuxDetection", "AssignAutoPhoneProgram");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=AuxDetection\\Name=AutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "AuxDetection", "AutoPhoneProgram");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=DAIFM\\Name=MRelativeToDAI"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "DAIFM", "MRelativeToDAI");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=DataLoggingAndLearning\\Name=DataLoggingOnOff"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "DataLoggingAndLearning", "DataLoggingOnOff");
      // The FrequencyLowering Configuration and Weight entries exist only with a concrete side and
      // no program. FrequencyLoweringEnable, by contrast, is keyed per program.
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=FrequencyLowering\\Name=Configuration"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "FrequencyLowering", "Configuration");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=FrequencyLowering\\Name=Weight"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "FrequencyLowering", "Weight");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=RemoteMic\\Name=RemoteMicMicBalanceModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "RemoteMic", "RemoteMicMicBalanceModifier");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=Technical\\Name=CrosReception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "Technical", "CrosReception");
      Cache["SystemPart=HearingInstrument\\Side=Left\\Unit=TVBoxStream\\Name=TVBoxMicBalanceModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "TVBoxStream", "TVBoxMicBalanceModifier");
      // Start of the Right, Program1 block. It holds the same units and names, in the same order,
      // as the Left Program1 block; only the side argument differs.
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=AntiFeedbackFMSwitch"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "AntiFeedbackFMSwitch");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=AntiFeedbackLimitGainMode"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "AntiFeedbackLimitGainMode");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitActionHi"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitActionHi");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitActionProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitActionProgram");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitModifier");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=LimitSource"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AntiFeedback", "LimitSource");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=AuxDetection\\Name=MTBalance"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "AuxDetection", "MTBalance");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=BiModal\\Name=FrequencyCutoffActive"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "FrequencyCutoffActive");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=BiModal\\Name=FrequencyCutoffBandBoundary"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "FrequencyCutoffBandBoundary");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=BiModal\\Name=FrequencyCutoffThreshold"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "FrequencyCutoffThreshold");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=BiModal\\Name=LowFrequencyEmphasis"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "LowFrequencyEmphasis");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=BiModal\\Name=OverallLoudness"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "BiModal", "OverallLoudness");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=FrequencyLowering\\Name=FrequencyLoweringEnable"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "FrequencyLowering", "FrequencyLoweringEnable");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=FrequencyLowering\\Name=HighFreqAttSrcBandBoundary"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "FrequencyLowering", "HighFreqAttSrcBandBoundary");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed16Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed16Compression");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed16Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed16Gain");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed16MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed16MPO");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed3Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed3Compression");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed3Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed3Gain");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed3MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed3MPO");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed6Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed6Compression");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed6Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed6Gain");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Collapsed6MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Collapsed6MPO");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedCompression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedCompression");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedGain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedGain");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedGainSTIG"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedGainSTIG");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedHeadroom"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedHeadroom");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=CollapsedMPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "CollapsedMPO");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Compression"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Compression");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Gain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Gain");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=GainLimitedToFeedback"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainLimitedToFeedback");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=GainLimitedUnconditionally"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainLimitedUnconditionally");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=GainSTIG"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainSTIG");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=GainStigLimitedToFeedback"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "GainStigLimitedToFeedback");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=Headroom"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "Headroom");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Gain\\Name=MPO"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Gain", "MPO");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=SoundPerception\\Name=BrightnessPerception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "SoundPerception", "BrightnessPerception");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=SoundPerception\\Name=FullnessPerception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "SoundPerception", "FullnessPerception");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=SoundPerception\\Name=SoftSoundPerception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "SoundPerception", "SoftSoundPerception");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=Technical\\Name=MPOLegalization"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Technical", "MPOLegalization");
      Cache["SystemPart=HearingInstrument\\Side=Right\\ProgramSlot=Program1\\Unit=VolumeControl\\Name=ReserveGain"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "VolumeControl", "ReserveGain");
      // Start of the Right side-level entries. These keys have no ProgramSlot segment, so the
      // program is null.
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AdaptationManager\\Name=EndStep"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AdaptationManager", "EndStep");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AdaptationManager\\Name=ManualStep"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AdaptationManager", "ManualStep");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AdaptationManager\\Name=Mode"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AdaptationManager", "Mode");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AdaptationManager\\Name=Progress"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AdaptationManager", "Progress");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AdaptationManager\\Name=RemainingDays"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AdaptationManager", "RemainingDays");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AdaptationManager\\Name=StartStep"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AdaptationManager", "StartStep");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AuxDetection\\Name=AssignAutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AuxDetection", "AssignAutoPhoneProgram");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=AuxDetection\\Name=AutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "AuxDetection", "AutoPhoneProgram");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=DAIFM\\Name=MRelativeToDAI"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "DAIFM", "MRelativeToDAI");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=DataLoggingAndLearning\\Name=DataLoggingOnOff"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "DataLoggingAndLearning", "DataLoggingOnOff");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=FrequencyLowering\\Name=Configuration"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "FrequencyLowering", "Configuration");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=FrequencyLowering\\Name=Weight"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "FrequencyLowering", "Weight");
      // This entry and the next exist only for the Right side among the side-specific keys. The
      // Left side-level group has no StartupBeepOnOff or VolumeControlOnOff key.
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=IndicatorGeneral\\Name=StartupBeepOnOff"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "IndicatorGeneral", "StartupBeepOnOff");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=LocalControl\\Name=VolumeControlOnOff"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "LocalControl", "VolumeControlOnOff");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=RemoteMic\\Name=RemoteMicMicBalanceModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "RemoteMic", "RemoteMicMicBalanceModifier");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=Technical\\Name=CrosReception"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "Technical", "CrosReception");
      Cache["SystemPart=HearingInstrument\\Side=Right\\Unit=TVBoxStream\\Name=TVBoxMicBalanceModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "TVBoxStream", "TVBoxMicBalanceModifier");
      // Start of the HearingInstrument keys with neither a Side nor a ProgramSlot segment. Their
      // instances have null side and program, the same as the matching Side=* keys wherever unit
      // and name also match.
      Cache["SystemPart=HearingInstrument\\Unit=AuxDetection\\Name=AssignAutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "AuxDetection", "AssignAutoPhoneProgram");
      // AutoPhoneMTBalance appears only in this no-side form. No Side=*, Left or Right key carries
      // it.
      Cache["SystemPart=HearingInstrument\\Unit=AuxDetection\\Name=AutoPhoneMTBalance"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "AuxDetection", "AutoPhoneMTBalance");
      Cache["SystemPart=HearingInstrument\\Unit=AuxDetection\\Name=AutoPhoneProgram"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "AuxDetection", "AutoPhoneProgram");
      Cache["SystemPart=HearingInstrument\\Unit=DAIFM\\Name=MRelativeToDAI"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "DAIFM", "MRelativeToDAI");
      Cache["SystemPart=HearingInstrument\\Unit=RemoteMic\\Name=RemoteMicMicBalanceModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "RemoteMic", "RemoteMicMicBalanceModifier");
      Cache["SystemPart=HearingInstrument\\Unit=TVBoxStream\\Name=TVBoxMicBalanceModifier"] = new TrimmerLocator(SystemPart.HearingInstrument, null, null, "TVBoxStream", "TVBoxMicBalanceModifier");
      // Start of the WholeSystem block. No WholeSystem key has a Side segment, and each passes
      // null for the side. This one has "ProgramSlot=*" and "Name=*", so it becomes (WholeSystem,
      // null, null, "NoiseSuppression", null). That leaves only the system part and unit to match
      // on.
      Cache["SystemPart=WholeSystem\\ProgramSlot=*\\Unit=NoiseSuppression\\Name=*"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "NoiseSuppression", null);
      // This name is also keyed with a concrete Program1 a few lines below. The wildcard-program
      // form and the concrete form are separate cache entries.
      Cache["SystemPart=WholeSystem\\ProgramSlot=*\\Unit=NoiseSuppression\\Name=BeamFormerAndNoiseReductionTransition"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "NoiseSuppression", "BeamFormerAndNoiseReductionTransition");
      Cache["SystemPart=WholeSystem\\ProgramSlot=*\\Unit=Tinnitus\\Name=TinnitusOnOff"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "Tinnitus", "TinnitusOnOff");
      // Start of the WholeSystem Program1 entries. The side is null and the program is concrete,
      // the reverse of the HearingInstrument Side=* pattern. Program1 is the only concrete program
      // anywhere in this table, although GetProgram accepts ten program names.
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=BeamFormerAdaptationPerformance"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "BeamFormerAdaptationPerformance");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=BeamFormerAndNoiseReductionTransition"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "BeamFormerAndNoiseReductionTransition");
      // The PFM names sit beside their non-PFM counterparts as separate entries under the same
      // unit. Each needs its own exact key.
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=BeamFormerAndNoiseReductionTransitionPFM"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "BeamFormerAndNoiseReductionTransitionPFM");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=BeamFormerPattern"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "BeamFormerPattern");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=DynamicTargetLossCompensation"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "DynamicTargetLossCompensation");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=NoiseManagement"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "NoiseManagement");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=NoiseReductionAttenuationInComplex"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "NoiseReductionAttenuationInComplex");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=NoiseReductionAttenuationInComplexPFM"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "NoiseReductionAttenuationInComplexPFM");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=NoiseReductionAttenuationInSimple"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "NoiseReductionAttenuationInSimple");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=NoiseReductionAttenuationInSimplePFM"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "NoiseReductionAttenuationInSimplePFM");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=OmniDirectionalityPatterns"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "OmniDirectionalityPatterns");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=RemBeamFormerPattern"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "RemBeamFormerPattern");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=RemNoiseReductionAttenuationInComplex"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "RemNoiseReductionAttenuationInComplex");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=RemNoiseReductionAttenuationInSimple"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "RemNoiseReductionAttenuationInSimple");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=NoiseSuppression\\Name=WindNoiseReductionControl"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "NoiseSuppression", "WindNoiseReductionControl");
      // These three Tinnitus entries are WholeSystem and Program1 only. The HearingInstrument
      // Tinnitus entries near the top use "ProgramSlot=*" instead.
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=Tinnitus\\Name=LevelSteeringOn"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Tinnitus", "LevelSteeringOn");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=Tinnitus\\Name=MuteMicrophone"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Tinnitus", "MuteMicrophone");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=Tinnitus\\Name=TinnitusOnOff"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "Tinnitus", "TinnitusOnOff");
      Cache["SystemPart=WholeSystem\\ProgramSlot=Program1\\Unit=VolumeControl\\Name=VolumeControlLimitThreshold"] = new TrimmerLocator(SystemPart.WholeSystem, null, Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1, "VolumeControl", "VolumeControlLimitThreshold");
      // Start of the WholeSystem keys with no ProgramSlot segment. Side and program are both null,
      // so these instances hold only system part, unit and name.
      Cache["SystemPart=WholeSystem\\Unit=AdaptationManager\\Name=BinauralManualStep"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "AdaptationManager", "BinauralManualStep");
      Cache["SystemPart=WholeSystem\\Unit=AdaptationManager\\Name=BinauralMode"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "AdaptationManager", "BinauralMode");
      Cache["SystemPart=WholeSystem\\Unit=Binaural\\Name=BinauralBroadbandOnOff"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "Binaural", "BinauralBroadbandOnOff");
      Cache["SystemPart=WholeSystem\\Unit=InputSourceGlobal\\Name=GlobalPhoneProgramAttenuation"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "InputSourceGlobal", "GlobalPhoneProgramAttenuation");
      Cache["SystemPart=WholeSystem\\Unit=PowerManagement\\Name=StartupDelay"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "PowerManagement", "StartupDelay");
      // Technical and VolumeControl both carry volume-control range and step-size names. They are
      // different units, so their keys differ in the Unit segment as well as the name.
      Cache["SystemPart=WholeSystem\\Unit=Technical\\Name=VolumeControlRangeHCPForTransferSettings"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "Technical", "VolumeControlRangeHCPForTransferSettings");
      Cache["SystemPart=WholeSystem\\Unit=Technical\\Name=VolumeControlStepSizeTechnical"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "Technical", "VolumeControlStepSizeTechnical");
      Cache["SystemPart=WholeSystem\\Unit=VolumeControl\\Name=VCRange"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "VolumeControl", "VCRange");
      Cache["SystemPart=WholeSystem\\Unit=VolumeControl\\Name=VolumeControlRangeHCP"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "VolumeControl", "VolumeControlRangeHCP");
      Cache["SystemPart=WholeSystem\\Unit=VolumeControl\\Name=VolumeControlStepSize"] = new TrimmerLocator(SystemPart.WholeSystem, null, null, "VolumeControl", "VolumeControlStepSize");
      // This key has no SystemPart segment, so the first argument is null as well, leaving only
      // unit and name. The same unit and name also appear in three HearingInstrument forms above,
      // each with a different key.
      Cache["Unit=AuxDetection\\Name=AutoPhoneProgram"] = new TrimmerLocator(null, null, null, "AuxDetection", "AutoPhoneProgram");
      // A key with only a Unit segment becomes (null, null, null, "IPhoneStream", null). Four of
      // the five values are null. The side-wildcard IPhoneStream entry above is more specific,
      // because it also names the system part and GeneralLoudness.
      Cache["Unit=IPhoneStream"] = new TrimmerLocator(null, null, null, "IPhoneStream", null);
      Cache["Unit=PowerBass"] = new TrimmerLocator(null, null, null, "PowerBass", null);
   }

   /// <summary>
   /// Creates an instance with no arguments through the base class's parameterless constructor. The
   /// five values are whatever that base constructor leaves in the inherited fields.
   /// </summary>
   public TrimmerLocator()
   {
   }

   /// <summary>
   /// Forwards all five parts unchanged to the base constructor. The properties below read scope,
   /// side, program, unit and name back from the base. programSlot, unit and name default to null.
   /// systemPart and side must always be passed, though either may be null, as the wildcard and
   /// no-segment table entries show.
   /// </summary>
   public TrimmerLocator(SystemPart? systemPart, StrictSide? side, ProgramSlot? programSlot = null, string unit = null, string name = null)
      : base(systemPart, side, programSlot, unit, name)
   {
   }

   /// <summary>
   /// Exposes the inherited scope field, which the constructor receives as systemPart. Because of
   /// the DataMember attribute, it is serialized under the name Scope, not SystemPart.
   /// </summary>
   [DataMember]
   public SystemPart? Scope
   {
      get
      {
         return scope;
      }

      // The setter is private, so code outside this class cannot change the value through this
      // property. A data-contract serializer can still use it when it rebuilds an instance from
      // serialized data.
      private set
      {
         scope = value;
      }
   }

   /// <summary>
   /// Null here means no specific side. The constructor gets null both for a "Side=*" path segment
   /// and for a path with no Side segment at all.
   /// </summary>
   [DataMember]
   public StrictSide? Side
   {
      get
      {
         return side;
      }

      private set
      {
         side = value;
      }
   }

   /// <summary>
   /// This property shares its name with the ProgramSlot type. That is why code inside this class
   /// must name the type by its full namespace whenever it needs a ProgramSlot member. It returns
   /// the inherited program field, and null stands for a wildcard or absent program.
   /// </summary>
   [DataMember]
   public ProgramSlot? ProgramSlot
   {
      get
      {
         return program;
      }

      private set
      {
         program = value;
      }
   }

   /// <summary>
   /// Returns the inherited unit text exactly as given to the constructor. Every table entry sets
   /// it, and it is the only part that is never null there.
   /// </summary>
   [DataMember]
   public string Unit
   {
      get
      {
         return unit;
      }

      private set
      {
         unit = value;
      }
   }

   /// <summary>
   /// Returns the inherited name text, or null when the path had "Name=*" or no Name segment.
   /// </summary>
   [DataMember]
   public string Name
   {
      get
      {
         return name;
      }

      private set
      {
         name = value;
      }
   }

   /// <summary>
   /// Maps the exact text of a program-slot name to its ProgramSlot value, so the base class can
   /// turn text into a typed slot. Matching is ordinal and case-sensitive, and whitespace is not
   /// trimmed. So "Program1" returns ProgramSlot.Program1, while "program1" or " Program1" falls
   /// through to the default branch and throws.
   /// </summary>
   protected override ProgramSlot? GetProgram(string program)
   {
      // Null and empty text both give null, meaning no program. Only text that is non-empty and
      // unrecognised raises an error.
      if (string.IsNullOrEmpty(program))
      {
         return null;
      }

      // A switch on a string compares the whole value for exact equality. There is no prefix,
      // wildcard or numeric parsing, so "Program5" or "*" is not matched and ends in the default
      // branch.
      switch (program)
      {
         // "Unspecified" is a real enum value, not null. Callers that treat null as "no program"
         // therefore get two different results for empty text and for "Unspecified".
         case "Unspecified":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.Unspecified;
            }

         // "ActiveProgram" maps to its own enum member; it is not resolved to a numbered program
         // here.
         case "ActiveProgram":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.ActiveProgram;
            }

         // The four numbered programs map one to one by name. Only Program1 of them is used
         // anywhere in the static table.
         case "Program1":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program1;
            }

         case "Program2":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program2;
            }

         case "Program3":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program3;
            }

         case "Program4":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.Program4;
            }

         // TVBox1, RemoteMic1, DAIAndMic and DAI are accepted even though no cached locator uses
         // them. Text naming them parses, but no table key here contains them.
         case "TVBox1":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.TVBox1;
            }

         case "RemoteMic1":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.RemoteMic1;
            }

         // "DAIAndMic" and "DAI" are separate cases. Because matching is exact, "DAI" never
         // matches "DAIAndMic", and the reverse is also true.
         case "DAIAndMic":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.DAIAndMic;
            }

         case "DAI":
            {
               return Galmeria.Phoenix.BusinessLogic.ProgramSlot.DAI;
            }

         // Any other non-empty text throws ArgumentException, whose message embeds the raw input.
         // For example, "*" produces "Unable to parse *.". A wildcard must therefore be handled
         // before this method is called, or the call fails.
         default:
            {
               throw new ArgumentException("Unable to parse " + program + ".");
            }
      }
   }
}
