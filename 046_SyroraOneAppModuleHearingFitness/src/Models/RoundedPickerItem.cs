/*
 * Wraps one UnsignedDouble set at construction and exposes it read-only.
 */
using System.Collections.Immutable;
using Syrora.OneApp.Lib.InternalFramework.Numbers;

namespace Syrora.OneApp.Module.HearingFitness.Core.Models;

public class RoundedPickerItem
{
    public RoundedPickerItem(UnsignedDouble value)
    {
        Value = value;
    }
    public UnsignedDouble Value { get; }
}
