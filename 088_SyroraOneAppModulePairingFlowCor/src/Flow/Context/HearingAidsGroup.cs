/*
 * Wraps an instruments group as a reactive item for pairing selection. Assigning InstrumentsGroup
 * recomputes the name, model, per-side detection and pair completeness, and the [Reactive]
 * properties raise change notifications for bindings. IsSelected and IsSelectEnabled are set from
 * outside and never derived from the group.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

using System.Reactive;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
// using Syrora.OneApp.Lib.InternalFramework.Extensions; (no such namespace; nothing used from it)
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

public class HearingAidsGroup : ReactiveObject
{
    InstrumentsGroup? _instrumentsGroup;
    
    public string Name { get; private set; }

    [Reactive] public bool? IsLeftHearingInstrumentDetected { get; private set; }

    [Reactive] public bool? IsRightHearingInstrumentDetected { get; private set; }

    [Reactive] public bool IsSelected { get; set; }

    [Reactive] public bool IsCompletePair { get; private set; }

    [Reactive] public string Model { get; private set; }

    [Reactive] public bool IsSelectEnabled { get; set; }

    public InstrumentsGroup? InstrumentsGroup
    {
	    get => _instrumentsGroup;
	    set
	    {
            // The field is stored first because every helper below reads it. IsCompletePair is
            // computed after both side flags because it reads them.
            _instrumentsGroup = value;
            SetProperNameType();
            SetProperLeftHearingInstrumentDetected();
            SetProperRightHearingInstrumentDetected();
            // A null side counts as true, so a lone instrument whose other side has no status is a
            // complete pair. For example, Left present with a companion and Right missing gives
            // true and false, so the result is false.
            IsCompletePair = IsLeftHearingInstrumentDetected.GetValueOrDefault(true) && IsRightHearingInstrumentDetected.GetValueOrDefault(true);
            SetModel();
        }
    }

    void SetProperRightHearingInstrumentDetected()
    {
        if(_instrumentsGroup!.Right != null)
        {
            IsRightHearingInstrumentDetected = true;
        }
        else
        {
            // A missing side is false only when the other side reports a companion; otherwise it
            // stays null, which IsCompletePair treats as present.
            IsRightHearingInstrumentDetected = _instrumentsGroup!.Left?.HasCompanion() == true ? false : null;
        }
    }
    
    void SetProperLeftHearingInstrumentDetected()
    {
        if(_instrumentsGroup!.Left != null)
        {
            IsLeftHearingInstrumentDetected = true;
        }
        else
        {
            IsLeftHearingInstrumentDetected = _instrumentsGroup!.Right?.HasCompanion() == true ? false : null;
        }
    }

    /// <summary>
    /// Left is preferred over Right, and SetModel follows the same rule. With neither side present,
    /// Name keeps its previous value.
    /// </summary>
    void SetProperNameType()
    {
        if(_instrumentsGroup!.Left != null)
        {
            Name = _instrumentsGroup!.Left.Name;
        }
        else if(_instrumentsGroup!.Right != null)
        {
            Name = _instrumentsGroup!.Right.Name;
        }
    }

    void SetModel()
    {
        if (_instrumentsGroup!.Left != null)
        {
            Model = _instrumentsGroup!.Left.Model;
        }
        else if (_instrumentsGroup!.Right != null)
        {
            Model = _instrumentsGroup!.Right.Model;
        }
    }
}
