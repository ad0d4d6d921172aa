/*
 * Carries one noise poll result: the reading, its severity, and whether the read failed.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

using System;
using Galmeria.Phoenix.Application.ApplicationCore;

public class InSituNoiseLevelEventArgs : EventArgs
{
	public bool IsTimeoutError { get; set; }

	public double NoiseValue { get; set; }

	public Severity NoiseLevelSeverity { get; set; }
}
