/*
 * Holds a test model of an instrument as static XML. It has four parts: a memory map that places
 * named runtime variables in RAM and in NVRAM files, together with their encodings and enum
 * converters; default production values for the NVRAM record packs; a command contract whose
 * encoders build each payload field by field; and an action interface with one workflow per
 * action. Workflows name memory-map items by dotted view paths such as mute.state. The production
 * settings name pack paths such as records.Boot.User, so both rely on the view and pack names in
 * RuntimeMemoryMap. Each XML literal is parsed when the class is initialized, so a malformed
 * literal makes the type unusable rather than failing one test.
 */
using System.Xml.Linq;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// The instrument model's actions (interface, bindings, UDA workflows) and its runtime memory map.
/// </summary>
internal static partial class InstrumentModel
{
    /// <summary>
    /// Namespace of the ActionsInterface and ActionsBindings roots. The Actions element inside the
    /// interface resets to the empty namespace, so lookups of Action elements must use unqualified
    /// names. Because this is a const, the interpolated literals below can use it whatever order
    /// the static fields are initialized in.
    /// </summary>
    private const string Impact = "http://www.syrora.com/Impact";
    /// <summary>
    /// Namespace of every workflow root, both those parsed in ActionWorkflows and those built by
    /// Set. The input, output, local and step children of a workflow are always in the empty
    /// namespace. The parsed workflows declare xmlns="" on each child, and Set creates its children
    /// with unqualified names, so both forms produce the same element names.
    /// </summary>
    private const string Corona = "http://www.syrora.com/Corona";

    /// <summary>
    /// Runtime variables of the instrument: in RAM (route 01 02) the scope vectors (General: boot scope pointer; Boot:
    /// program cycle selector and program table; Program: group pointer and program settings; Group: group settings), the program table
    /// region (program cycle control, cycles UseCase and LockedUtility), the running slot, the indicator being
    /// demonstrated, mute, the in-situ audiometry tone generator, the compressor's input level per band, the
    /// anti-feedback risk indication and filter taps front and rear (8 fractional bits), the feedback path analysis and
    /// the signal generator; in NVRAM file 8 the General/Fixed scope record (boot scope), the program records'
    /// group pointers, the program table Standard and the staging information. The boot scope records (16 to 19), the
    /// program records (24, 25, 28) and the program table Utility (42) each have an NVRAM file of their own whose number
    /// is the record's index and the value that selects it (the instrument activates a record by copying its file into
    /// the scope vector in RAM).
    /// </summary>
    public const int RuntimeNvramFile = 8;

    /// <summary>
    /// Each variable names its encoding, converter and location through pool references such as
    /// #p.u8, #p.cycles and #p.ram. Read as byte addresses with extents in bits, the layout packs
    /// together without gaps: nogleLevel is four 8-bit elements at 48 to 51, riskIndication follows
    /// at 52, and firCoef1 and firCoef2 take 64 to 67 and 68 to 71. FittingSystemData.data holds
    /// 4000 bytes starting at 12, so it ends at 4011, before the ear-piece data at 4050. A pack's
    /// index equals the file index of its own locator: for example, User has index 16 and uses
    /// #p.user, which is file 16.
    /// </summary>
    public static readonly XElement RuntimeMemoryMap = XElement.Parse("""
        <memoryMap name="runtime" version="4.1">
          <pools>
            <pool name="p">
              <varInfos>
                <varInfo name="u8"><primitive wl="8" iwl="8" ewl="0" sign="us" /><storage endian="big" /></varInfo>
                <varInfo name="u16"><primitive wl="16" iwl="16" ewl="0" sign="us" /><storage endian="big" /></varInfo>
                <varInfo name="u32"><primitive wl="32" iwl="32" ewl="0" sign="us" /><storage endian="big" /></varInfo>
                <varInfo name="taps"><primitive wl="8" iwl="0" ewl="0" sign="us" /><storage endian="big" /></varInfo>
              </varInfos>
              <convInfos>
                <convInfo name="same"><converter prim2conv="x" conv2prim="x" /></convInfo>
                <convInfo name="indicators">
                  <converter primValue="0" enumValue="None" />
                  <converter primValue="1" enumValue="Beep" />
                  <converter primValue="2" enumValue="Chime" />
                  <converter primValue="3" enumValue="ProgramChange" />
                  <converter primValue="4" enumValue="IncomingCall" />
                </convInfo>
                <convInfo name="lights">
                  <converter primValue="0" enumValue="None" />
                  <converter primValue="1" enumValue="Blink" />
                </convInfo>
                <convInfo name="bootScopes">
                  <converter primValue="16" enumValue="User" />
                  <converter primValue="17" enumValue="NonUser" />
                  <converter primValue="18" enumValue="Connected" />
                  <converter primValue="19" enumValue="Utility" />
                </convInfo>
                <convInfo name="cycles">
                  <converter primValue="0" enumValue="ShutDown" />
                  <converter primValue="1" enumValue="Running" />
                  <converter primValue="2" enumValue="UseCase" />
                  <converter primValue="3" enumValue="LockedStandard" />
                  <converter primValue="4" enumValue="LockedUtility" />
                  <converter primValue="5" enumValue="LockedA0" />
                  <converter primValue="6" enumValue="LockedB0" />
                  <converter primValue="7" enumValue="LockedN0" />
                </convInfo>
                <convInfo name="programs">
                  <converter primValue="24" enumValue="Program1" />
                  <converter primValue="25" enumValue="Program2" />
                  <converter primValue="28" enumValue="Program3" />
                </convInfo>
                <convInfo name="groups">
                  <converter primValue="26" enumValue="Common" />
                </convInfo>
                <convInfo name="tables">
                  <converter primValue="41" enumValue="Standard" />
                  <converter primValue="42" enumValue="Utility" />
                </convInfo>
                <convInfo name="mute">
                  <converter primValue="0" enumValue="Unmute" />
                  <converter primValue="1" enumValue="Mute" />
                </convInfo>
                <convInfo name="stimuli">
                  <converter primValue="0" enumValue="Continuous" />
                  <converter primValue="1" enumValue="ContinuousPulses" />
                  <converter primValue="2" enumValue="SinglePulse" />
                </convInfo>
                <convInfo name="risk">
                  <converter primValue="0" enumValue="Low" />
                  <converter primValue="1" enumValue="Medium" />
                  <converter primValue="2" enumValue="High" />
                </convInfo>
                <convInfo name="fittingStates">
                  <converter primValue="0" enumValue="New" />
                  <converter primValue="1" enumValue="Incomplete" />
                  <converter primValue="2" enumValue="Completed" />
                </convInfo>
                <convInfo name="tone">
                  <converter primValue="0" enumValue="Off" />
                  <converter primValue="1" enumValue="On" />
                </convInfo>
              </convInfos>
              <locInfos>
                <locInfo name="ram"><locator kind="ram" connectionPort="#audsp_pif_fw" offset="0" route="0102" /></locInfo>
                <locInfo name="nvram"><locator kind="nvram_fs" index="8" /></locInfo>
                <locInfo name="user"><locator kind="nvram_fs" index="16" /></locInfo>
                <locInfo name="nonUser"><locator kind="nvram_fs" index="17" /></locInfo>
                <locInfo name="connected"><locator kind="nvram_fs" index="18" /></locInfo>
                <locInfo name="utility"><locator kind="nvram_fs" index="19" /></locInfo>
                <locInfo name="program1"><locator kind="nvram_fs" index="24" /></locInfo>
                <locInfo name="program2"><locator kind="nvram_fs" index="25" /></locInfo>
                <locInfo name="program3"><locator kind="nvram_fs" index="28" /></locInfo>
                <locInfo name="common"><locator kind="nvram_fs" index="26" /></locInfo>
                <locInfo name="utilityTable"><locator kind="nvram_fs" index="42" /></locInfo>
                <locInfo name="fitting"><locator kind="nvram_fs" index="12" /></locInfo>
              </locInfos>
            </pool>
          </pools>
          <views>
            <!-- The fitting system data (the serialized device data) the HIID names. -->
            <view name="hiid">
              <views>
                <view name="ApplicationStagingInfo">
                  <variables>
                    <variable name="ApplicationId" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4060" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="PlatformVersionInfo">
                  <variables>
                    <variable name="release_package_major" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4061" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="release_package_minor" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4062" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="release_package_revision" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4063" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="ModelKeys">
                  <variables>
                    <variable name="generic_model" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4064" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="internal_instrument_model" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4065" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="hardware_platform" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4066" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                    <view name="FittingSystemData">
                      <variables>
                        <variable name="version_major" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="0" extent="8" dimensions="" distances="" extents="" prototype="" />
                        <variable name="version_minor" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="1" extent="8" dimensions="" distances="" extents="" prototype="" />
                        <variable name="version_revision" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="2" extent="8" dimensions="" distances="" extents="" prototype="" />
                        <variable name="size" kind="primitive" varInfo="#p.u32" convInfo="#p.same" locInfo="#p.fitting" address="4" extent="32" dimensions="" distances="" extents="" prototype="" />
                        <variable name="checksum" kind="primitive" varInfo="#p.u32" convInfo="#p.same" locInfo="#p.fitting" address="8" extent="32" dimensions="" distances="" extents="" prototype="" />
                        <variable name="data" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="12" extent="32000" dimensions="4000" distances="8" extents="8" prototype="" />
                      </variables>
                    </view>
              </views>
            </view>
            <view name="scopes">
              <views>
                <view name="General" category="scope_vector_view">
                  <views>
                    <view name="BootScope" category="runtime_pointer_view">
                      <variables>
                        <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.bootScopes" locInfo="#p.ram" address="16" extent="8" dimensions="" distances="" extents="" prototype="" />
                      </variables>
                    </view>
                  </views>
                </view>
                <view name="Boot" category="scope_vector_view">
                  <views>
                    <view name="ProgramCycleSelector" category="runtime_control_view">
                      <variables>
                        <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.ram" address="17" extent="8" dimensions="" distances="" extents="" prototype="" />
                      </variables>
                    </view>
                    <view name="ProgramTable" category="runtime_control_view">
                      <variables>
                        <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.tables" locInfo="#p.ram" address="18" extent="8" dimensions="" distances="" extents="" prototype="" />
                      </variables>
                    </view>
                  </views>
                </view>
                <view name="Program" category="scope_vector_view">
                  <views>
                    <view name="GroupRecord" category="runtime_pointer_view">
                      <variables>
                        <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.ram" address="20" extent="8" dimensions="" distances="" extents="" prototype="" />
                      </variables>
                    </view>
                    <view name="ProgramSettings" category="runtime_control_view">
                      <variables>
                        <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="21" extent="8" dimensions="" distances="" extents="" prototype="" />
                      </variables>
                    </view>
                  </views>
                </view>
                <view name="Group" category="scope_vector_view">
                  <views>
                    <view name="GroupSettings" category="runtime_control_view">
                      <variables>
                        <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="24" extent="8" dimensions="" distances="" extents="" prototype="" />
                      </variables>
                    </view>
                  </views>
                </view>
              </views>
            </view>
            <view name="programTable" category="runtime_region_view">
              <views>
                <view name="ProgramControl" category="program_cycle_control">
                  <variables>
                    <variable name="cycleSelector" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.ram" address="22" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="lockCycleSelection" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="23" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="UseCase" category="program_cycle_config">
                  <variables>
                    <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="26" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="27" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="28" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="29" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="LockedUtility" category="program_cycle_config">
                  <variables>
                    <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="34" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="35" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="36" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="37" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
            <view name="programs" category="runtime_memory_view">
              <variables>
                <variable name="activeSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="38" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="compression" category="runtime_memory_view">
              <variables>
                <variable name="nogleLevel" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="48" extent="32" dimensions="4" distances="8" extents="8" prototype="" />
              </variables>
            </view>
            <view name="antiFeedback" category="runtime_memory_view">
              <variables>
                <variable name="riskIndication" kind="primitive" varInfo="#p.u8" convInfo="#p.risk" locInfo="#p.ram" address="52" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="firCoef1" kind="primitive" varInfo="#p.taps" convInfo="#p.same" locInfo="#p.ram" address="64" extent="32" dimensions="4" distances="8" extents="8" prototype="" />
                <variable name="firCoef2" kind="primitive" varInfo="#p.taps" convInfo="#p.same" locInfo="#p.ram" address="68" extent="32" dimensions="4" distances="8" extents="8" prototype="" />
              </variables>
            </view>
            <view name="fpa" category="runtime_memory_view">
              <variables>
                <variable name="analysis" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="56" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="stepSizeOffset" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="60" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="signalGenerator" category="runtime_memory_view">
              <variables>
                <variable name="soundPattern" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="57" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="ramp" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="58" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="59" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="mute" category="runtime_memory_view">
              <variables>
                <variable name="state" kind="primitive" varInfo="#p.u8" convInfo="#p.mute" locInfo="#p.ram" address="40" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="insitu" category="runtime_memory_view">
              <variables>
                <variable name="stimulus" kind="primitive" varInfo="#p.u8" convInfo="#p.stimuli" locInfo="#p.ram" address="41" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="frequency" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.ram" address="42" extent="16" dimensions="" distances="" extents="" prototype="" />
                <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="44" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="tone" kind="primitive" varInfo="#p.u8" convInfo="#p.tone" locInfo="#p.ram" address="45" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="indicator" category="runtime_memory_view">
              <variables>
                <variable name="demonstration" kind="primitive" varInfo="#p.u8" convInfo="#p.indicators" locInfo="#p.ram" address="32" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="visualIndicator" category="runtime_memory_view">
              <variables>
                <variable name="demonstration" kind="primitive" varInfo="#p.u8" convInfo="#p.lights" locInfo="#p.ram" address="33" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="coredump">
              <variables>
                <variable name="latest" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="24" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="available" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="25" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="length" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.nvram" address="26" extent="16" dimensions="" distances="" extents="" prototype="" />
              </variables>
              <views>
                <view name="offset">
                  <variables>
                    <variable name="0" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.nvram" address="28" extent="16" dimensions="" distances="" extents="" prototype="" />
                    <variable name="1" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.nvram" address="30" extent="16" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
            <view name="hiid_pack">
              <views>
                <view name="application_staging_xble">
                  <variables>
                    <variable name="FittedHIState" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="2" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="FittingID" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="4" extent="128" dimensions="16" distances="8" extents="8" prototype="" />
                    <variable name="FittedSide" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4055" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="eim_data_xble">
                  <variables>
                    <variable name="EarPiece" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4050" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="Hook" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4051" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="Vent" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4052" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="Tubing" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4053" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="FittingLevelAcoustics" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4054" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="production_staging_xble">
                  <variables>
                    <variable name="FittingState" kind="primitive" varInfo="#p.u8" convInfo="#p.fittingStates" locInfo="#p.nvram" address="3" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
          </views>
          <packs>
            <pack name="records">
              <packs>
                <pack name="General" category="scope_vector_instance_pack">
                  <packs>
                    <pack name="Fixed" category="runtime_vector_instance_pack" index="8" prototype="#scopes.General">
                      <packs>
                        <pack name="BootScope" category="runtime_pointer_view">
                          <variables>
                            <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.bootScopes" locInfo="#p.nvram" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.General.BootScope.index" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                  </packs>
                </pack>
                <pack name="Boot" category="scope_vector_instance_pack">
                  <packs>
                    <pack name="User" category="runtime_vector_instance_pack" index="16" prototype="#scopes.Boot">
                      <packs>
                        <pack name="ProgramCycleSelector" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.user" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramCycleSelector.instance" />
                          </variables>
                        </pack>
                        <pack name="ProgramTable" category="runtime_control_view" prototype="#scopes.Boot.ProgramTable">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.tables" locInfo="#p.user" address="1" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramTable.instance" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                    <pack name="NonUser" category="runtime_vector_instance_pack" index="17" prototype="#scopes.Boot">
                      <packs>
                        <pack name="ProgramCycleSelector" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.nonUser" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramCycleSelector.instance" />
                          </variables>
                        </pack>
                        <pack name="ProgramTable" category="runtime_control_view" prototype="#scopes.Boot.ProgramTable">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.tables" locInfo="#p.nonUser" address="1" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramTable.instance" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                    <pack name="Connected" category="runtime_vector_instance_pack" index="18" prototype="#scopes.Boot">
                      <packs>
                        <pack name="ProgramCycleSelector" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.connected" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramCycleSelector.instance" />
                          </variables>
                        </pack>
                        <pack name="ProgramTable" category="runtime_control_view" prototype="#scopes.Boot.ProgramTable">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.tables" locInfo="#p.connected" address="1" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramTable.instance" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                    <pack name="Utility" category="runtime_vector_instance_pack" index="19" prototype="#scopes.Boot">
                      <packs>
                        <pack name="ProgramCycleSelector" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.utility" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramCycleSelector.instance" />
                          </variables>
                        </pack>
                        <pack name="ProgramTable" category="runtime_control_view" prototype="#scopes.Boot.ProgramTable">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.tables" locInfo="#p.utility" address="1" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramTable.instance" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                  </packs>
                </pack>
                <pack name="Program" category="scope_vector_instance_pack">
                  <packs>
                    <pack name="Program1" category="runtime_vector_instance_pack" index="24" prototype="#scopes.Program">
                      <packs>
                        <pack name="ProgramSettings" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.program1" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.ProgramSettings.instance" />
                          </variables>
                        </pack>
                        <pack name="GroupRecord" category="runtime_pointer_view">
                          <variables>
                            <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.nvram" address="20" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.GroupRecord.index" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                    <pack name="Program2" category="runtime_vector_instance_pack" index="25" prototype="#scopes.Program">
                      <packs>
                        <pack name="ProgramSettings" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.program2" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.ProgramSettings.instance" />
                          </variables>
                        </pack>
                        <pack name="GroupRecord" category="runtime_pointer_view">
                          <variables>
                            <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.nvram" address="21" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.GroupRecord.index" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                    <pack name="Program3" category="runtime_vector_instance_pack" index="28" prototype="#scopes.Program">
                      <packs>
                        <pack name="ProgramSettings" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.program3" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.ProgramSettings.instance" />
                          </variables>
                        </pack>
                        <pack name="GroupRecord" category="runtime_pointer_view">
                          <variables>
                            <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.nvram" address="22" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.GroupRecord.index" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                  </packs>
                </pack>
                <pack name="Group" category="scope_vector_instance_pack">
                  <packs>
                    <pack name="Common" category="runtime_vector_instance_pack" index="26" prototype="#scopes.Group">
                      <packs>
                        <pack name="GroupSettings" category="runtime_control_view">
                          <variables>
                            <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.common" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Group.GroupSettings.instance" />
                          </variables>
                        </pack>
                      </packs>
                    </pack>
                  </packs>
                </pack>
              </packs>
            </pack>
            <pack name="programTables">
              <packs>
                <pack name="Standard" category="runtime_region_instance_pack" index="41" prototype="#programTable">
                  <packs>
                    <pack name="ProgramControl" category="program_cycle_control">
                      <variables>
                        <variable name="cycleSelector" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.nvram" address="35" extent="8" dimensions="" distances="" extents="" prototype="#programTable.ProgramControl.cycleSelector" />
                        <variable name="lockCycleSelection" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="36" extent="8" dimensions="" distances="" extents="" prototype="#programTable.ProgramControl.lockCycleSelection" />
                      </variables>
                    </pack>
                    <pack name="UseCase" category="program_cycle_config">
                      <variables>
                        <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.nvram" address="32" extent="8" dimensions="" distances="" extents="" prototype="#programTable.UseCase.slot1" />
                        <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.nvram" address="33" extent="8" dimensions="" distances="" extents="" prototype="#programTable.UseCase.slot2" />
                        <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.nvram" address="38" extent="8" dimensions="" distances="" extents="" prototype="#programTable.UseCase.slot3" />
                        <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.nvram" address="34" extent="8" dimensions="" distances="" extents="" prototype="#programTable.UseCase.defaultSlot" />
                      </variables>
                    </pack>
                  </packs>
                </pack>
                <pack name="Utility" category="runtime_region_instance_pack" index="42" prototype="#programTable">
                  <packs>
                    <pack name="ProgramControl" category="program_cycle_control">
                      <variables>
                        <variable name="cycleSelector" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.utilityTable" address="0" extent="8" dimensions="" distances="" extents="" prototype="#programTable.ProgramControl.cycleSelector" />
                        <variable name="lockCycleSelection" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.utilityTable" address="1" extent="8" dimensions="" distances="" extents="" prototype="#programTable.ProgramControl.lockCycleSelection" />
                      </variables>
                    </pack>
                    <pack name="LockedUtility" category="program_cycle_config">
                      <variables>
                        <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.utilityTable" address="2" extent="8" dimensions="" distances="" extents="" prototype="#programTable.LockedUtility.slot1" />
                        <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.utilityTable" address="3" extent="8" dimensions="" distances="" extents="" prototype="#programTable.LockedUtility.slot2" />
                        <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.utilityTable" address="4" extent="8" dimensions="" distances="" extents="" prototype="#programTable.LockedUtility.slot3" />
                        <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.utilityTable" address="5" extent="8" dimensions="" distances="" extents="" prototype="#programTable.LockedUtility.defaultSlot" />
                      </variables>
                    </pack>
                  </packs>
                </pack>
              </packs>
            </pack>
          </packs>
        </memoryMap>
        """);

    /// <summary>
    /// Default production settings of the model: the NVRAM records as the instrument leaves production (program table
    /// Standard with the cycle UseCase of Program1 and Program2 in the group Common, the boot scope records' cycles).
    /// </summary>
    public static readonly XElement DefaultProductionSettings = XElement.Parse("""
        <settings>
          <variables>
            <variable link="records.Boot.User.ProgramCycleSelector.instance" primValue="2" />
            <variable link="records.Boot.NonUser.ProgramCycleSelector.instance" primValue="0" />
            <variable link="records.Boot.Connected.ProgramCycleSelector.instance" primValue="3" />
            <variable link="records.Boot.Utility.ProgramCycleSelector.instance" primValue="4" />
            <variable link="records.Boot.User.ProgramTable.instance" primValue="41" />
            <variable link="records.Boot.NonUser.ProgramTable.instance" primValue="41" />
            <variable link="records.Boot.Connected.ProgramTable.instance" primValue="41" />
            <variable link="records.Boot.Utility.ProgramTable.instance" primValue="42" />
            <variable link="records.Program.Program3.ProgramSettings.instance" primValue="13" />
            <variable link="records.Program.Program3.GroupRecord.index" primValue="26" />
            <variable link="records.Group.Common.GroupSettings.instance" primValue="21" />
            <variable link="programTables.Utility.ProgramControl.cycleSelector" primValue="4" />
            <variable link="programTables.Utility.ProgramControl.lockCycleSelection" primValue="1" />
            <variable link="programTables.Utility.LockedUtility.slot1" primValue="24" />
            <variable link="programTables.Utility.LockedUtility.slot2" primValue="25" />
            <variable link="programTables.Utility.LockedUtility.slot3" primValue="28" />
            <variable link="programTables.Utility.LockedUtility.defaultSlot" primValue="28" />
            <variable link="records.Program.Program1.ProgramSettings.instance" primValue="11" />
            <variable link="records.Program.Program1.GroupRecord.index" primValue="26" />
            <variable link="records.Program.Program2.ProgramSettings.instance" primValue="12" />
            <variable link="records.Program.Program2.GroupRecord.index" primValue="26" />
            <variable link="programTables.Standard.ProgramControl.cycleSelector" primValue="2" />
            <variable link="programTables.Standard.ProgramControl.lockCycleSelection" primValue="0" />
            <variable link="programTables.Standard.UseCase.slot1" primValue="24" />
            <variable link="programTables.Standard.UseCase.slot2" primValue="25" />
            <variable link="programTables.Standard.UseCase.slot3" primValue="28" />
            <variable link="programTables.Standard.UseCase.defaultSlot" primValue="24" />
          </variables>
        </settings>
        """);

    /// <summary>
    /// Runtime command map: the fitting-session and device-data-update commands of the instrument's application.
    /// </summary>
    public static readonly XElement RuntimeCommandMap = XElement.Parse("""
        <contract>
          <provider name="session">
            <protocol name="verify_instrument">
              <opcode value="0x70" />
              <input slotName="require_controlled_state" valueType="Boolean" />
              <input slotName="serial_number" valueType="Int" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="serial">
                  <argument value="0" valueType="Int" />
                </step>
                <step stepName="serial" action="putDataInt" nextStep="required">
                  <argument value="32" valueType="Int" />
                  <argument sourceSlot="serial_number" />
                </step>
                <step stepName="required" action="putDataBoolean" nextStep="padding">
                  <argument sourceSlot="require_controlled_state" />
                </step>
                <step stepName="padding" action="putDataUInt">
                  <argument value="7" valueType="Int" />
                  <argument value="0" valueType="Int" />
                </step>
              </encoder>
            </protocol>
            <protocol name="enter_controlled_state">
              <opcode value="0x71" />
              <input slotName="boot_record_key" valueType="Int" />
              <input slotName="serial_number" valueType="Int" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="record">
                  <argument value="0" valueType="Int" />
                </step>
                <step stepName="record" action="putDataUInt" nextStep="serial">
                  <argument value="8" valueType="Int" />
                  <argument sourceSlot="boot_record_key" />
                </step>
                <step stepName="serial" action="putDataInt">
                  <argument value="32" valueType="Int" />
                  <argument sourceSlot="serial_number" />
                </step>
              </encoder>
            </protocol>
            <protocol name="set_controlled_state_timeout">
              <opcode value="0x72" />
              <input slotName="timeout" valueType="Int" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="timeout">
                  <argument value="0" valueType="Int" />
                </step>
                <step stepName="timeout" action="putDataUInt">
                  <argument value="16" valueType="Int" />
                  <argument sourceSlot="timeout" />
                </step>
              </encoder>
            </protocol>
            <protocol name="exit_controlled_state">
              <opcode value="0x73" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength">
                  <argument value="0" valueType="Int" />
                </step>
              </encoder>
            </protocol>
          </provider>
          <provider name="app_commands">
            <provider name="indicator_engine">
              <protocol name="demo_notifications">
                <opcode value="0x7C" />
                <input slotName="notification" valueType="Int">
                  <enumeration name="stop_notification" value="0" />
                  <enumeration name="program_1" value="1" />
                  <enumeration name="program_2" value="2" />
                  <enumeration name="program_3" value="3" />
                  <enumeration name="program_4" value="4" />
                  <enumeration name="program_5" value="5" />
                  <enumeration name="program_6" value="6" />
                  <enumeration name="program_7" value="7" />
                  <enumeration name="program_8" value="8" />
                </input>
                <encoder firstStep="length">
                  <step stepName="length" action="setResultLength" nextStep="notification">
                    <argument value="0" valueType="Int" />
                  </step>
                  <step stepName="notification" action="putDataUInt">
                    <argument value="8" valueType="Int" />
                    <argument sourceSlot="notification" />
                  </step>
                </encoder>
              </protocol>
            </provider>
            <provider name="fitting_support">
              <protocol name="activate_control_vector">
                <opcode value="0x7A" />
                <input slotName="ram_vector_address" valueType="Int" />
                <input slotName="nvram_file_index" valueType="Int" />
                <input slotName="ram_pointer_address" valueType="Int" />
                <encoder firstStep="length">
                  <step stepName="length" action="setResultLength" nextStep="vector">
                    <argument value="0" valueType="Int" />
                  </step>
                  <step stepName="vector" action="putDataUInt" nextStep="file">
                    <argument value="16" valueType="Int" />
                    <argument sourceSlot="ram_vector_address" />
                  </step>
                  <step stepName="file" action="putDataUInt" nextStep="pointer">
                    <argument value="16" valueType="Int" />
                    <argument sourceSlot="nvram_file_index" />
                  </step>
                  <step stepName="pointer" action="putDataUInt">
                    <argument value="16" valueType="Int" />
                    <argument sourceSlot="ram_pointer_address" />
                  </step>
                </encoder>
              </protocol>
            </provider>
          </provider>
          <provider name="ddu">
            <protocol name="open_device_data_update_session">
              <opcode value="0x74" />
              <input slotName="update_token" valueType="Binary" />
              <input slotName="package_category" valueType="Int" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="token">
                  <argument value="0" valueType="Int" />
                </step>
                <step stepName="token" action="putDataBinary" nextStep="category">
                  <argument sourceSlot="update_token" />
                </step>
                <step stepName="category" action="putDataUInt">
                  <argument value="8" valueType="Int" />
                  <argument sourceSlot="package_category" />
                </step>
              </encoder>
            </protocol>
            <protocol name="start_ddu_package_transfer">
              <opcode value="0x75" />
              <input slotName="update_token" valueType="Binary" />
              <input slotName="manifest" valueType="Binary" />
              <local slotName="manifest_length" valueType="Int" />
              <output slotName="chunk_size" valueType="Int" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="token">
                  <argument value="2" valueType="Int" />
                </step>
                <step stepName="token" action="putDataBinary" nextStep="manifest_length">
                  <argument sourceSlot="update_token" />
                </step>
                <step stepName="manifest_length" action="getBinaryLength" targetSlot="manifest_length" nextStep="manifest_length_data">
                  <argument sourceSlot="manifest" />
                </step>
                <step stepName="manifest_length_data" action="putDataUInt" nextStep="manifest">
                  <argument value="16" valueType="Int" />
                  <argument sourceSlot="manifest_length" />
                </step>
                <step stepName="manifest" action="putDataBinary">
                  <argument sourceSlot="manifest" />
                </step>
              </encoder>
              <decoder firstStep="chunk_size">
                <step stepName="chunk_size" action="getDataInt" targetSlot="chunk_size">
                  <argument value="16" valueType="Int" />
                </step>
              </decoder>
            </protocol>
            <protocol name="send_ddu_package_chunk">
              <opcode value="0x76" />
              <input slotName="chunk" valueType="Binary" />
              <local slotName="chunk_length" valueType="Int" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="chunk_length">
                  <argument value="0" valueType="Int" />
                </step>
                <step stepName="chunk_length" action="getBinaryLength" targetSlot="chunk_length" nextStep="chunk_length_data">
                  <argument sourceSlot="chunk" />
                </step>
                <step stepName="chunk_length_data" action="putDataUInt" nextStep="chunk">
                  <argument value="16" valueType="Int" />
                  <argument sourceSlot="chunk_length" />
                </step>
                <step stepName="chunk" action="putDataBinary">
                  <argument sourceSlot="chunk" />
                </step>
              </encoder>
            </protocol>
            <protocol name="end_ddu_package_transfer">
              <opcode value="0x77" />
              <input slotName="update_token" valueType="Binary" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="token">
                  <argument value="0" valueType="Int" />
                </step>
                <step stepName="token" action="putDataBinary">
                  <argument sourceSlot="update_token" />
                </step>
              </encoder>
            </protocol>
            <protocol name="close_device_data_update_session">
              <opcode value="0x78" />
              <input slotName="update_token" valueType="Binary" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength" nextStep="token">
                  <argument value="0" valueType="Int" />
                </step>
                <step stepName="token" action="putDataBinary">
                  <argument sourceSlot="update_token" />
                </step>
              </encoder>
            </protocol>
            <protocol name="get_ddu_status">
              <opcode value="0x79" />
              <output slotName="update_status" valueType="Int" />
              <output slotName="update_token" valueType="Binary" />
              <encoder firstStep="length">
                <step stepName="length" action="setResultLength">
                  <argument value="17" valueType="Int" />
                </step>
              </encoder>
              <decoder firstStep="status">
                <step stepName="status" action="getDataUInt" targetSlot="update_status" nextStep="token">
                  <argument value="8" valueType="Int" />
                </step>
                <step stepName="token" action="getDataBinary" targetSlot="update_token">
                  <argument value="16" valueType="Int" />
                </step>
              </decoder>
            </protocol>
          </provider>
        </contract>
        """);

    /// <summary>
    /// Declares each action's name and the names and types of its inputs and outputs. Each Action
    /// Name here, with the exact same casing (including getAntiFeedbackRiskIndication), is a key in
    /// ActionWorkflows. Each workflow declares slots with the same names and value types as its
    /// action. String inputs are converted through the target variable's enum converter, so
    /// IndicatorName must be one of None, Beep, Chime, ProgramChange or IncomingCall. StimulusType
    /// must be Continuous, ContinuousPulses or SinglePulse. VectorDouble outputs come from the
    /// four-element arrays nogleLevel, firCoef1 and firCoef2.
    /// </summary>
    public static readonly XElement ActionsInterface = XElement.Parse($"""
        <ActionsInterface xmlns="{Impact}">
          <Actions xmlns="">
            <Action Name="StartIndicatorDemonstration">
              <Inputs><Input Name="IndicatorName" Type="String" /></Inputs>
            </Action>
            <Action Name="StopIndicatorDemonstration" />
            <Action Name="StartVisualIndicatorDemonstration">
              <Inputs><Input Name="VisualIndicatorName" Type="String" /></Inputs>
            </Action>
            <Action Name="StopVisualIndicatorDemonstration" />
            <Action Name="MuteHI">
              <Inputs><Input Name="State" Type="String" /></Inputs>
            </Action>
            <Action Name="ConfigureInsituAudiometryType">
              <Inputs><Input Name="StimulusType" Type="String" /></Inputs>
            </Action>
            <Action Name="ConfigureInsituAudiometryToneFrequency">
              <Inputs><Input Name="Frequency" Type="Double" /></Inputs>
            </Action>
            <Action Name="ConfigureInsituAudiometryToneLevel">
              <Inputs><Input Name="Level" Type="Double" /></Inputs>
            </Action>
            <Action Name="StartInsituAudiometryTone" />
            <Action Name="StopInsituAudiometryTone" />
            <Action Name="ReadCurrentProgramCycleAndSlot">
              <Outputs><Output Name="CurrentProgramSlot" Type="Int" /></Outputs>
            </Action>
            <Action Name="GetCompressionNogleLevel">
              <Outputs><Output Name="level_dB" Type="VectorDouble" /></Outputs>
            </Action>
            <Action Name="getAntiFeedbackRiskIndication">
              <Outputs><Output Name="riskIndication" Type="String" /></Outputs>
            </Action>
            <Action Name="StartFeedbackPathAnalysis" />
            <Action Name="StopFeedbackPathAnalysis" />
            <Action Name="ConfigureSignalGeneratorSoundPattern"><Inputs><Input Name="Index" Type="Int" /></Inputs></Action>
            <Action Name="ConfigureSignalGeneratorRamp"><Inputs><Input Name="Index" Type="Int" /></Inputs></Action>
            <Action Name="ConfigureSignalGeneratorLevel"><Inputs><Input Name="signalLevel" Type="Double" /></Inputs></Action>
            <Action Name="SetFpaStepsizeOffset"><Inputs><Input Name="Index" Type="Int" /></Inputs></Action>
            <Action Name="GetAntiFeedbackCoefficients">
              <Outputs><Output Name="firCoef1" Type="VectorDouble" /><Output Name="firCoef2" Type="VectorDouble" /></Outputs>
            </Action>
            <Action Name="GetCoreDumpInfo">
              <Outputs><Output Name="LatestCoreDumpId" Type="Int" /><Output Name="AvailableCoreDumps" Type="Int" /></Outputs>
            </Action>
            <Action Name="ReadCoreDump">
              <Inputs><Input Name="CoreDumpId" Type="Int" /></Inputs>
              <Outputs><Output Name="CoreDump" Type="Binary" /></Outputs>
            </Action>
          </Actions>
        </ActionsInterface>
        """);

    /// <summary>
    /// Holds only the root element in the Impact namespace, with no child bindings. Any code that
    /// reads bindings from this model finds an empty element, not a missing one.
    /// </summary>
    public static readonly XElement ActionsBindings = new(XName.Get("ActionsBindings", Impact));

    /// <summary>
    /// Maps each action name to its workflow. Each workflow starts at the step named by firstStep
    /// and follows nextStep until it reaches a step with none. Item arguments are dotted
    /// view.variable paths resolved against RuntimeMemoryMap. The action name (setEnumString,
    /// setPrimInt, setPrimDouble, getPrimInt, getEnumString, getPrimVectorDouble) decides whether
    /// the value passes through the enum converter or is read or written as a raw number. Set
    /// builds the same shape as the hand-written entries. For example, StartFeedbackPathAnalysis
    /// becomes a setPrimInt step on fpa.analysis with the constant Int value 1 and no input
    /// element, because XElement ignores null content. ReadCoreDump first uses chooseSubItem to
    /// pick coredump.offset.N from CoreDumpId: an id of 1 reads the 16-bit value at file 8, address
    /// 30. It then reads coredump.length and passes the two values to readRawBinary as its offset
    /// and length.
    /// </summary>
    public static readonly Dictionary<string, XElement> ActionWorkflows = new()
    {
        // Mute and the in-situ audiometry tone generator: runtime variables in RAM.
        ["MuteHI"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="MuteHI" firstStep="set">
              <input xmlns="" slotName="State" valueType="String" />
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="mute.state" />
                <argument inlet="value" sourceSlot="State" />
              </step>
            </workflow>
            """),
        ["ConfigureInsituAudiometryType"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="ConfigureInsituAudiometryType" firstStep="set">
              <input xmlns="" slotName="StimulusType" valueType="String" />
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="insitu.stimulus" />
                <argument inlet="value" sourceSlot="StimulusType" />
              </step>
            </workflow>
            """),
        ["ConfigureInsituAudiometryToneFrequency"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="ConfigureInsituAudiometryToneFrequency" firstStep="set">
              <input xmlns="" slotName="Frequency" valueType="Double" />
              <step xmlns="" stepName="set" action="setPrimDouble">
                <argument inlet="item" valueType="String" value="insitu.frequency" />
                <argument inlet="value" sourceSlot="Frequency" />
              </step>
            </workflow>
            """),
        ["ConfigureInsituAudiometryToneLevel"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="ConfigureInsituAudiometryToneLevel" firstStep="set">
              <input xmlns="" slotName="Level" valueType="Double" />
              <step xmlns="" stepName="set" action="setPrimDouble">
                <argument inlet="item" valueType="String" value="insitu.level" />
                <argument inlet="value" sourceSlot="Level" />
              </step>
            </workflow>
            """),
        ["StartInsituAudiometryTone"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StartInsituAudiometryTone" firstStep="set">
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="insitu.tone" />
                <argument inlet="value" valueType="String" value="On" />
              </step>
            </workflow>
            """),
        ["StopInsituAudiometryTone"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StopInsituAudiometryTone" firstStep="set">
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="insitu.tone" />
                <argument inlet="value" valueType="String" value="Off" />
              </step>
            </workflow>
            """),
        // The compressor's input level per band (the background noise) and the anti-feedback risk indication.
        // The program the application runs (1-based slot), read in technical mode.
        ["ReadCurrentProgramCycleAndSlot"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="ReadCurrentProgramCycleAndSlot" firstStep="slot">
              <output xmlns="" slotName="CurrentProgramSlot" valueType="Int" />
              <step xmlns="" stepName="slot" action="getPrimInt" targetSlot="CurrentProgramSlot">
                <argument inlet="item" valueType="String" value="programs.activeSlot" />
              </step>
            </workflow>
            """),
        ["GetCompressionNogleLevel"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="GetCompressionNogleLevel" firstStep="level">
              <output xmlns="" slotName="level_dB" valueType="VectorDouble" />
              <step xmlns="" stepName="level" action="getPrimVectorDouble" targetSlot="level_dB">
                <argument inlet="item" valueType="String" value="compression.nogleLevel" />
              </step>
            </workflow>
            """),
        ["getAntiFeedbackRiskIndication"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="getAntiFeedbackRiskIndication" firstStep="risk">
              <output xmlns="" slotName="riskIndication" valueType="String" />
              <step xmlns="" stepName="risk" action="getEnumString" targetSlot="riskIndication">
                <argument inlet="item" valueType="String" value="antiFeedback.riskIndication" />
              </step>
            </workflow>
            """),
        // The feedback path analysis (on/off, step size offset), the signal generator it plays and the anti-feedback
        // filter's taps front and rear.
        ["StartFeedbackPathAnalysis"] = Set("StartFeedbackPathAnalysis", "fpa.analysis", "1"),
        ["StopFeedbackPathAnalysis"] = Set("StopFeedbackPathAnalysis", "fpa.analysis", "0"),
        ["ConfigureSignalGeneratorSoundPattern"] = Set("ConfigureSignalGeneratorSoundPattern", "signalGenerator.soundPattern", input: "Index"),
        ["ConfigureSignalGeneratorRamp"] = Set("ConfigureSignalGeneratorRamp", "signalGenerator.ramp", input: "Index"),
        ["ConfigureSignalGeneratorLevel"] = Set("ConfigureSignalGeneratorLevel", "signalGenerator.level", input: "signalLevel", type: "Double"),
        ["SetFpaStepsizeOffset"] = Set("SetFpaStepsizeOffset", "fpa.stepSizeOffset", input: "Index"),
        ["GetAntiFeedbackCoefficients"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="GetAntiFeedbackCoefficients" firstStep="front">
              <output xmlns="" slotName="firCoef1" valueType="VectorDouble" />
              <output xmlns="" slotName="firCoef2" valueType="VectorDouble" />
              <step xmlns="" stepName="front" action="getPrimVectorDouble" targetSlot="firCoef1" nextStep="rear">
                <argument inlet="item" valueType="String" value="antiFeedback.firCoef1" />
              </step>
              <step xmlns="" stepName="rear" action="getPrimVectorDouble" targetSlot="firCoef2">
                <argument inlet="item" valueType="String" value="antiFeedback.firCoef2" />
              </step>
            </workflow>
            """),
        // The core dump directory in NVRAM: latest id, bit mask of the dumps held, dump length and the raw NVRAM
        // address of each dump slot.
        ["GetCoreDumpInfo"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="GetCoreDumpInfo" firstStep="latest">
              <output xmlns="" slotName="LatestCoreDumpId" valueType="Int" />
              <output xmlns="" slotName="AvailableCoreDumps" valueType="Int" />
              <step xmlns="" stepName="latest" action="getPrimInt" targetSlot="LatestCoreDumpId" nextStep="available">
                <argument inlet="item" valueType="String" value="coredump.latest" />
              </step>
              <step xmlns="" stepName="available" action="getPrimInt" targetSlot="AvailableCoreDumps">
                <argument inlet="item" valueType="String" value="coredump.available" />
              </step>
            </workflow>
            """),
        ["ReadCoreDump"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="ReadCoreDump" firstStep="offset">
              <input xmlns="" slotName="CoreDumpId" valueType="Int" />
              <output xmlns="" slotName="CoreDump" valueType="Binary" />
              <local xmlns="" slotName="offset" valueType="Int" />
              <local xmlns="" slotName="length" valueType="Int" />
              <step xmlns="" stepName="offset" action="getPrimInt" targetSlot="offset" nextStep="length">
                <argument inlet="item" action="chooseSubItem">
                  <argument inlet="item" valueType="String" value="coredump.offset" />
                  <argument inlet="index" sourceSlot="CoreDumpId" />
                </argument>
              </step>
              <step xmlns="" stepName="length" action="getPrimInt" targetSlot="length" nextStep="read">
                <argument inlet="item" valueType="String" value="coredump.length" />
              </step>
              <step xmlns="" stepName="read" action="readRawBinary" targetSlot="CoreDump">
                <argument inlet="offset" sourceSlot="offset" />
                <argument inlet="length" sourceSlot="length" />
              </step>
            </workflow>
            """),
        ["StartIndicatorDemonstration"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StartIndicatorDemonstration" firstStep="set">
              <input xmlns="" slotName="IndicatorName" valueType="String" />
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="indicator.demonstration" />
                <argument inlet="value" sourceSlot="IndicatorName" />
              </step>
            </workflow>
            """),
        ["StopIndicatorDemonstration"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StopIndicatorDemonstration" firstStep="set">
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="indicator.demonstration" />
                <argument inlet="value" valueType="String" value="None" />
              </step>
            </workflow>
            """),
        ["StartVisualIndicatorDemonstration"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StartVisualIndicatorDemonstration" firstStep="set">
              <input xmlns="" slotName="VisualIndicatorName" valueType="String" />
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="visualIndicator.demonstration" />
                <argument inlet="value" sourceSlot="VisualIndicatorName" />
              </step>
            </workflow>
            """),
        ["StopVisualIndicatorDemonstration"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StopVisualIndicatorDemonstration" firstStep="set">
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="visualIndicator.demonstration" />
                <argument inlet="value" valueType="String" value="None" />
              </step>
            </workflow>
            """),
    };

    /// <summary>An action setting a runtime variable, to a given value or to its input.</summary>
    private static XElement Set(string action, string item, string value = null, string input = null, string type = "Int") => new(XName.Get("workflow", Corona),
        new XAttribute("name", action), new XAttribute("firstStep", "set"),
        input == null ? null : new XElement("input", new XAttribute("slotName", input), new XAttribute("valueType", type)),
        new XElement("step", new XAttribute("stepName", "set"), new XAttribute("action", type == "Double" ? "setPrimDouble" : "setPrimInt"),
            new XElement("argument", new XAttribute("inlet", "item"), new XAttribute("valueType", "String"), new XAttribute("value", item)),
            input == null
                ? new XElement("argument", new XAttribute("inlet", "value"), new XAttribute("valueType", type), new XAttribute("value", value))
                : new XElement("argument", new XAttribute("inlet", "value"), new XAttribute("sourceSlot", input))));
}
