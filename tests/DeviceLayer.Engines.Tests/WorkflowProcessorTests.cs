/*
 * Runs effects activities through the workflow processor against a HearingInstrumentDevice and
 * checks the outcome on the device. CreateAsync fills every NVRAM file named by the runtime memory
 * map with defined bytes and composes the shared model with the runtime maps and the device's
 * medium. It then creates a chip session, assigns it a medium and registers the device as a
 * detected instrument. The session name "session" and medium.Port tie all later calls together.
 * The first test connects and reads the LED byte back from RAM. The second checks that an unknown
 * state fails with no transfer to the device.
 */
using System.Xml.Linq;
using HearingInstrument.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.WorkflowProcessor;

namespace DeviceLayer.Engines.Tests;

/// <summary>
/// The workflow processor (154) writes effects activities to the instrument through the chip service (118) on the
/// hearing-instrument stand-in, both composed over the configuration database.
/// </summary>
public class WorkflowProcessorTests
{
    /// <summary>
    /// The serial as the session sees it: the HIID carries it as a decimal string, and ConnectAsync
    /// is given the same string.
    /// </summary>
    private const uint Serial = 20264711;

    /// <summary>
    /// The instrument's runtime memory map. Scope vectors in RAM: General (the LED mode the HousingLed effect selects,
    /// the boot-scope pointer), Boot (program cycle selector), Program (volume, group pointer), Group (gain). Their
    /// records live in the NVRAM file of the record's index (General/Fixed 10; Boot User 0, NonUser 1, Connected 2;
    /// programs Standard1-3 20-22; Group1 30), laid out as their vector in RAM; the program cycles UseCase and
    /// LockedStandard are region instances 5 and 6. The boot-scope pointer of General/Fixed and the staging
    /// information are in runtime NVRAM file 8.
    /// </summary>
    private static readonly XElement RuntimeMemoryMap = XElement.Parse("""
        <memoryMap name="runtime" version="4.1">
          <pools>
            <pool name="p">
              <varInfos>
                <varInfo name="u8"><primitive wl="8" iwl="8" ewl="0" sign="us" /><storage endian="big" /></varInfo>
              </varInfos>
              <convInfos>
                <convInfo name="same"><converter prim2conv="x" conv2prim="x" /></convInfo>
                <convInfo name="bootScopes">
                  <converter primValue="0" enumValue="User" />
                  <converter primValue="1" enumValue="NonUser" />
                  <converter primValue="2" enumValue="Connected" />
                </convInfo>
                <convInfo name="bootCycles">
                  <converter primValue="4" enumValue="ShutDown" />
                  <converter primValue="5" enumValue="UseCase" />
                  <converter primValue="6" enumValue="LockedStandard" />
                </convInfo>
                <convInfo name="cycles">
                  <converter primValue="0" enumValue="ShutDown" />
                  <converter primValue="1" enumValue="UseCase" />
                  <converter primValue="2" enumValue="LockedStandard" />
                </convInfo>
                <convInfo name="programs">
                  <converter primValue="20" enumValue="Standard1" />
                  <converter primValue="21" enumValue="Standard2" />
                  <converter primValue="22" enumValue="Standard3" />
                </convInfo>
                <convInfo name="groups">
                  <converter primValue="30" enumValue="Group1" />
                </convInfo>
                <convInfo name="ledModes">
                  <converter primValue="0" enumValue="Off" />
                  <converter primValue="1" enumValue="On" />
                </convInfo>
                <convInfo name="levels">
                  <converter primValue="60" enumValue="Low" />
                  <converter primValue="61" enumValue="High" />
                </convInfo>
              </convInfos>
              <locInfos>
                <locInfo name="ram"><locator kind="ram" connectionPort="#audsp_pif_fw" offset="0" route="0102" /></locInfo>
                <locInfo name="nvram"><locator kind="nvram_fs" index="8" /></locInfo>
                <locInfo name="file0"><locator kind="nvram_fs" index="0" /></locInfo>
                <locInfo name="file1"><locator kind="nvram_fs" index="1" /></locInfo>
                <locInfo name="file2"><locator kind="nvram_fs" index="2" /></locInfo>
                <locInfo name="file5"><locator kind="nvram_fs" index="5" /></locInfo>
                <locInfo name="file6"><locator kind="nvram_fs" index="6" /></locInfo>
                <locInfo name="file10"><locator kind="nvram_fs" index="10" /></locInfo>
                <locInfo name="file20"><locator kind="nvram_fs" index="20" /></locInfo>
                <locInfo name="file21"><locator kind="nvram_fs" index="21" /></locInfo>
                <locInfo name="file22"><locator kind="nvram_fs" index="22" /></locInfo>
                <locInfo name="file30"><locator kind="nvram_fs" index="30" /></locInfo>
              </locInfos>
            </pool>
          </pools>
          <views>
            <view name="scopes">
              <views>
              <view name="General" category="scope_vector_view">
                <views>
                  <view name="Led" category="runtime_control_view">
                    <variables>
                      <variable name="mode" kind="primitive" varInfo="#p.u8" convInfo="#p.ledModes" locInfo="#p.ram" address="40" extent="8" dimensions="" distances="" extents="" prototype="" />
                    </variables>
                  </view>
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
                      <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.bootCycles" locInfo="#p.ram" address="17" extent="8" dimensions="" distances="" extents="" prototype="" />
                    </variables>
                  </view>
                </views>
              </view>
              <view name="Program" category="scope_vector_view">
                <views>
                  <view name="Volume" category="runtime_control_view">
                    <variables>
                      <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.levels" locInfo="#p.ram" address="60" extent="8" dimensions="" distances="" extents="" prototype="" />
                    </variables>
                  </view>
                  <view name="GroupRecord" category="runtime_pointer_view">
                    <variables>
                      <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.ram" address="20" extent="8" dimensions="" distances="" extents="" prototype="" />
                    </variables>
                  </view>
                </views>
              </view>
              <view name="Group" category="scope_vector_view">
                <views>
                  <view name="Gain" category="runtime_control_view">
                    <variables>
                      <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.levels" locInfo="#p.ram" address="70" extent="8" dimensions="" distances="" extents="" prototype="" />
                    </variables>
                  </view>
                </views>
              </view>
              </views>
            </view>
            <view name="cycleRegion" category="runtime_region_view">
              <views>
                <view name="UseCase">
                  <variables>
                    <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="50" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="51" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="52" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="53" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="LockedStandard">
                  <variables>
                    <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="50" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="51" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="52" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.ram" address="53" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="control">
                  <variables>
                    <variable name="cycleSelector" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.ram" address="54" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="lockCycleSelection" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="55" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
            <view name="ProgramControl" category="program_cycle_control">
              <variables>
                <variable name="cycleSelector" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.ram" address="22" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="lockCycleSelection" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.ram" address="23" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
            <view name="hiid_pack">
              <views>
                <view name="application_staging_xble">
                  <variables>
                    <variable name="FittedHIState" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="2" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="FittingID" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="4" extent="128" dimensions="16" distances="8" extents="8" prototype="" />
                  </variables>
                </view>
                <view name="production_staging_xble">
                  <variables>
                    <variable name="FittingState" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.nvram" address="3" extent="8" dimensions="" distances="" extents="" prototype="" />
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
                  <pack name="Fixed" category="runtime_vector_instance_pack" index="10" prototype="#scopes.General">
                    <packs>
                    <pack name="Led" category="runtime_control_view" prototype="#scopes.General.Led">
                      <variables>
                        <variable name="mode" kind="primitive" varInfo="#p.u8" convInfo="#p.ledModes" locInfo="#p.file10" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.General.Led.mode" />
                      </variables>
                    </pack>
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
                  <pack name="User" category="runtime_vector_instance_pack" index="0" prototype="#scopes.Boot">
                    <packs>
                    <pack name="ProgramCycleSelector" category="runtime_control_view" prototype="#scopes.Boot.ProgramCycleSelector">
                      <variables>
                        <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.bootCycles" locInfo="#p.file0" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramCycleSelector.instance" />
                      </variables>
                    </pack>
                    </packs>
                  </pack>
                  <pack name="NonUser" category="runtime_vector_instance_pack" index="1" prototype="#scopes.Boot">
                    <packs>
                    <pack name="ProgramCycleSelector" category="runtime_control_view" prototype="#scopes.Boot.ProgramCycleSelector">
                      <variables>
                        <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.bootCycles" locInfo="#p.file1" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramCycleSelector.instance" />
                      </variables>
                    </pack>
                    </packs>
                  </pack>
                  <pack name="Connected" category="runtime_vector_instance_pack" index="2" prototype="#scopes.Boot">
                    <packs>
                    <pack name="ProgramCycleSelector" category="runtime_control_view" prototype="#scopes.Boot.ProgramCycleSelector">
                      <variables>
                        <variable name="instance" kind="primitive" varInfo="#p.u8" convInfo="#p.bootCycles" locInfo="#p.file2" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Boot.ProgramCycleSelector.instance" />
                      </variables>
                    </pack>
                    </packs>
                  </pack>
                </packs>
              </pack>
              <pack name="Program" category="scope_vector_instance_pack">
                <packs>
                  <pack name="Standard1" category="runtime_vector_instance_pack" index="20" prototype="#scopes.Program">
                    <packs>
                    <pack name="Volume" category="runtime_control_view" prototype="#scopes.Program.Volume">
                      <variables>
                        <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.levels" locInfo="#p.file20" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.Volume.level" />
                      </variables>
                    </pack>
                    <pack name="GroupRecord" category="runtime_pointer_view">
                      <variables>
                        <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.file20" address="1" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.GroupRecord.index" />
                      </variables>
                    </pack>
                    </packs>
                  </pack>
                  <pack name="Standard2" category="runtime_vector_instance_pack" index="21" prototype="#scopes.Program">
                    <packs>
                    <pack name="Volume" category="runtime_control_view" prototype="#scopes.Program.Volume">
                      <variables>
                        <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.levels" locInfo="#p.file21" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.Volume.level" />
                      </variables>
                    </pack>
                    <pack name="GroupRecord" category="runtime_pointer_view">
                      <variables>
                        <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.file21" address="1" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.GroupRecord.index" />
                      </variables>
                    </pack>
                    </packs>
                  </pack>
                  <pack name="Standard3" category="runtime_vector_instance_pack" index="22" prototype="#scopes.Program">
                    <packs>
                    <pack name="Volume" category="runtime_control_view" prototype="#scopes.Program.Volume">
                      <variables>
                        <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.levels" locInfo="#p.file22" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.Volume.level" />
                      </variables>
                    </pack>
                    <pack name="GroupRecord" category="runtime_pointer_view">
                      <variables>
                        <variable name="index" kind="primitive" varInfo="#p.u8" convInfo="#p.groups" locInfo="#p.file22" address="1" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Program.GroupRecord.index" />
                      </variables>
                    </pack>
                    </packs>
                  </pack>
                </packs>
              </pack>
              <pack name="Group" category="scope_vector_instance_pack">
                <packs>
                  <pack name="Group1" category="runtime_vector_instance_pack" index="30" prototype="#scopes.Group">
                    <packs>
                    <pack name="Gain" category="runtime_control_view" prototype="#scopes.Group.Gain">
                      <variables>
                        <variable name="level" kind="primitive" varInfo="#p.u8" convInfo="#p.levels" locInfo="#p.file30" address="0" extent="8" dimensions="" distances="" extents="" prototype="#scopes.Group.Gain.level" />
                      </variables>
                    </pack>
                    </packs>
                  </pack>
                </packs>
              </pack>
              </packs>
            </pack>
            <pack name="usecase" category="runtime_region_instance_pack" index="5" prototype="#cycleRegion">
              <packs>
                <pack name="UseCase" category="program_cycle_config">
                  <variables>
                    <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file5" address="0" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.UseCase.slot1" />
                    <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file5" address="1" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.UseCase.slot2" />
                    <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file5" address="2" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.UseCase.slot3" />
                    <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file5" address="3" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.UseCase.defaultSlot" />
                  </variables>
                </pack>
                <pack name="control" category="program_cycle_control">
                  <variables>
                    <variable name="cycleSelector" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.file5" address="4" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.control.cycleSelector" />
                    <variable name="lockCycleSelection" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.file5" address="5" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.control.lockCycleSelection" />
                  </variables>
                </pack>
              </packs>
            </pack>
            <pack name="lockedstandard" category="runtime_region_instance_pack" index="6" prototype="#cycleRegion">
              <packs>
                <pack name="LockedStandard" category="program_cycle_config">
                  <variables>
                    <variable name="slot1" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file6" address="0" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.LockedStandard.slot1" />
                    <variable name="slot2" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file6" address="1" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.LockedStandard.slot2" />
                    <variable name="slot3" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file6" address="2" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.LockedStandard.slot3" />
                    <variable name="defaultSlot" kind="primitive" varInfo="#p.u8" convInfo="#p.programs" locInfo="#p.file6" address="3" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.LockedStandard.defaultSlot" />
                  </variables>
                </pack>
                <pack name="control" category="program_cycle_control">
                  <variables>
                    <variable name="cycleSelector" kind="primitive" varInfo="#p.u8" convInfo="#p.cycles" locInfo="#p.file6" address="4" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.control.cycleSelector" />
                    <variable name="lockCycleSelection" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.file6" address="5" extent="8" dimensions="" distances="" extents="" prototype="#cycleRegion.control.lockCycleSelection" />
                  </variables>
                </pack>
              </packs>
            </pack>
          </packs>
        </memoryMap>
        """);

    /// <summary>
    /// Runtime command map: the fitting-session commands and the fitting-support commands that activate a scope record
    /// or a region in RAM.
    /// </summary>
    private static readonly XElement RuntimeCommandMap = XElement.Parse("""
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
              <protocol name="activate_region">
                <opcode value="0x7B" />
                <input slotName="ram_control_address" valueType="Int" />
                <input slotName="nvram_file_index" valueType="Int" />
                <encoder firstStep="length">
                  <step stepName="length" action="setResultLength" nextStep="control">
                    <argument value="0" valueType="Int" />
                  </step>
                  <step stepName="control" action="putDataUInt" nextStep="file">
                    <argument value="16" valueType="Int" />
                    <argument sourceSlot="ram_control_address" />
                  </step>
                  <step stepName="file" action="putDataUInt">
                    <argument value="16" valueType="Int" />
                    <argument sourceSlot="nvram_file_index" />
                  </step>
                </encoder>
              </protocol>
            </provider>
          </provider>
        </contract>
        """);

    private static async Task<(IWorkflowProcessor, IChipService, HearingInstrumentMediumService)> CreateAsync()
    {
        // The device stores the serial with bit 31 set: 20264711 | 0x80000000 is 2167748359, which
        // exceeds int.MaxValue. The cast therefore needs unchecked, and it yields -2127218937.
        var instrument = new HearingInstrumentDevice { SerialNumber = unchecked((int)(Serial | 0x80000000)) };
        // Runtime NVRAM file 8: boot scope User, fitting state Incomplete. Boot records User and Connected run the
        // program cycles UseCase and LockedStandard, NonUser is shut down; the LED is off; programs and group at the
        // low level; both program cycles hold Standard1-3 with Standard1 as default.
        instrument.WriteNvramFile(8, 0, [0, 0, 0, 1, .. new byte[16]]);
        // The preceding file-8 image puts BootScope index 0 (User through bootScopes) at byte 0,
        // FittedHIState 0 at byte 2, FittingState 1 at byte 3 and sixteen zero FittingID bytes at
        // bytes 4 to 19. File 0 is Boot record User. Its byte 0 is ProgramCycleSelector.instance,
        // and 5 converts through bootCycles to UseCase, the program cycle held in region file 5.
        instrument.WriteNvramFile(0, 0, [5]);
        // Boot record NonUser, file 1: 4 converts through bootCycles to ShutDown.
        instrument.WriteNvramFile(1, 0, [4]);
        // Boot record Connected, file 2: 6 converts to LockedStandard, the cycle held in region
        // file 6.
        instrument.WriteNvramFile(2, 0, [6]);
        // General/Fixed record, file 10: Led.mode starts at 0, which ledModes reads as Off. This
        // is the opposite of the On that the first test selects.
        instrument.WriteNvramFile(10, 0, [0]);
        // Program records Standard1 to Standard3 live in files 20 to 22, and all three use the
        // same two-byte layout.
        foreach (var program in new[] { 20, 21, 22 })
        {
            // Byte 0 is Volume.level, where 60 reads as Low through levels. Byte 1 is the
            // GroupRecord pointer, where 30 reads as Group1, so every program points at group file
            // 30.
            instrument.WriteNvramFile(program, 0, [60, 30]);
        }
        // Group1's Gain.level, where 60 again reads as Low.
        instrument.WriteNvramFile(30, 0, [60]);
        // Region usecase, file 5: slots 1 to 3 hold 20, 21 and 22 (Standard1 to Standard3), and
        // defaultSlot 20 is Standard1. Byte 4, cycleSelector 1, reads as UseCase through cycles,
        // whose numbering differs from the 5 that bootCycles uses. Byte 5 leaves
        // lockCycleSelection at 0.
        instrument.WriteNvramFile(5, 0, [20, 21, 22, 20, 1, 0]);
        // Region lockedstandard, file 6: the same slots and default, with cycleSelector 2 reading
        // as LockedStandard through cycles.
        instrument.WriteNvramFile(6, 0, [20, 21, 22, 20, 2, 0]);
        // The medium service wraps this device. The tests address it by medium.Port and read its
        // RAM and transfer count through medium.Instrument and medium.TransferCount.
        var medium = new HearingInstrumentMediumService(instrument, "Left");
        // Each call gives a fresh fixture with the HousingLed effect, its Led.mode frame and the
        // Housing HIID part, so the runtime parts assigned here affect no other test.
        var model = TransformationEngineTests.CreateModel();
        // The map's version attribute, 4.1, is the same as the RunTimeMemoryMapVersion that the
        // HIID below reports.
        model.RuntimeMemoryMap = RuntimeMemoryMap;
        // The session provider covers verifying the instrument and entering, timing and exiting
        // the controlled state. The fitting-support provider activates a control vector or a
        // region in RAM. Each encoder sets the result length to 0 and then packs its inputs at the
        // listed bit widths. For example, enter_controlled_state packs an 8-bit boot record key
        // followed by a 32-bit serial, and activate_control_vector packs three 16-bit values.
        model.RuntimeCommandMap = RuntimeCommandMap;
        // A production-settings document with an empty variables list.
        model.DefaultProductionSettings = XElement.Parse("<settings><variables /></settings>");
        model.Host = services =>
        {
            // Registering the existing object means any service resolving IMediumService gets the
            // very instance the test holds. The RAM and transfer count the tests read therefore
            // reflect what the processor did.
            services.AddSingleton<IMediumService>(medium);
            ChipServiceTests.RemoteSession(services);
        };
        // The container is built once, and both the chip service and the processor returned below
        // come from it.
        var services = model.Compose();
        var chipService = services.GetRequiredService<IChipService>();
        // Every later call in this class names the session by "session", and this call creates
        // that session before the next calls use it.
        chipService.CreateSession("session", new SessionData { ApplicationId = 1 });
        // Attaches a medium to the session by connection string. The detected instrument is then
        // registered on the port of the medium.
        await chipService.AssignMediumAsync("session", "Name=Wired;SerialNo=7", CancellationToken.None);
        // HIID for the detected instrument: the fixture identity, both runtime map versions, the
        // serial as a plain decimal string and the production fitting state.
        var hiid = new Dictionary<string, object>(ModelFixture.Identity())
        {
            ["HIID.PlatformVersionInfo.RunTimeMemoryMapVersion"] = new Version(4, 1),
            ["HIID.PlatformVersionInfo.RuntimeCommandMapVersion"] = new Version(1, 0),
            ["HIID.SerialNumbers.serial_number"] = Serial.ToString(),
            ["HIID.ProductionStagingInfo.FittingState"] = "Incomplete",
        };
        // Registers the device as detected on medium.Port without connecting. The first test
        // connects itself, and the second never does.
        await chipService.AddOrUpdateDetectedInstrumentAsync("session", medium.Port, new InstrumentDetails { HiidData = new HiidData { Version = new Version(1, 0), Properties = hiid } });
        // The processor is resolved from the same container that holds the session, and the medium
        // is returned so the tests can inspect the device.
        return (services.GetRequiredService<IWorkflowProcessor>(), chipService, medium);
    }

    [Fact]
    public async Task Effects_activity_is_written_to_the_instrument_as_chip_parameters()
    {
        // Each test gets a new device, container and session, so the two tests share no instrument
        // state.
        var (processor, chipService, medium) = await CreateAsync();
        // Connects exclusively, with the same serial string the HIID reports, before the activity
        // runs.
        await chipService.ConnectAsync("session", medium.Port, Serial.ToString(), SessionType.Exclusive, new ConnectionOptions());
        // An activity named after the Led part and bound to program slot P2.
        var activity = new EffectsActivity { Name = "Led", Slot = Syrora.MpHal.WorkflowProcessor.ProgramSlot.P2 };
        // On maps through the HousingLed frame to Led.mode with PrimValue 1.
        activity.EffectSelection.Add(new EffectSelectionState { EffectName = "HousingLed", State = "On" });

        // The processor is given the session name and the port, not a connection object.
        await processor.ExecuteEffectsActivityAsync("session", medium.Port, activity);

        // Route bytes 0x01 0x02 are the RAM locator's route "0102", and address 40 is
        // General.Led.mode. One byte is read, and 1 is On in ledModes, whereas record file 10 was
        // written with 0.
        Assert.Equal(1, medium.Instrument.ReadRam([0x01, 0x02], 40, 1)[0]);
    }

    [Fact]
    public async Task Failed_transformation_reports_the_effect_and_writes_nothing()
    {
        // No connection is made in this test.
        var (processor, _, medium) = await CreateAsync();
        // The count is taken after setup, so only transfers made during the activity could change
        // it.
        var transfers = medium.TransferCount;
        // Unlike the first test, this activity leaves its slot unset.
        var activity = new EffectsActivity { Name = "Led" };
        // Blinking is not a state of HousingLed in the effects interface, nor a decision in its
        // frame.
        activity.EffectSelection.Add(new EffectSelectionState { EffectName = "HousingLed", State = "Blinking" });

        // The transformation failure surfaces from the processor as a WorkflowRuntimeException.
        var error = await Assert.ThrowsAsync<WorkflowRuntimeException>(() => processor.ExecuteEffectsActivityAsync("session", medium.Port, activity));

        // The message has to name the effect whose selection could not be transformed.
        Assert.Contains("HousingLed", error.Message);
        // An unchanged count shows that nothing was sent to the device for the failed activity.
        Assert.Equal(transfers, medium.TransferCount);
    }
}
