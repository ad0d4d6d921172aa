/*
 * Names the table set hf_counter and lists the eleven tables it uses: the main hf_counter table
 * and its hf_counter_* detail tables.
 */
using System.Collections.Generic;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

public sealed class CounterTableSetDescription : ITableSetDescription<Contracts.Counter.Counter>
{
    public string TableSetName => "hf_counter";

    /// <summary>
    /// A fresh array is built on every read of this property.
    /// </summary>
    public IEnumerable<string> UtilizedTableNames => new[]
    {
        "hf_counter",
        "hf_counter_own_voice",
        "hf_counter_environment",
        "hf_counter_usage_durations",
        "hf_counter_volume_offset",
        "hf_counter_streaming_usage",
        "hf_counter_program_usage",
        "hf_counter_ofbm_attenuation",
        "hf_counter_power_mgt_status",
        "hf_counter_sensor_fused_audiology",
        "hf_counter_primary_app_version"
    };
}
