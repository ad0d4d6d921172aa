/*
 * Immutable cached program list for one hearing instrument port, stored through the repository as
 * JSON and keyed by its Id.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

[method: JsonConstructor]
public sealed record CachedHearingAidProgramList(
    Guid Id,
    string Port,
    List<HearingAidProgram> Programs,
    int ProgramInfoVersion) : IStoreable;
