/*
 * Holds three ObservableSideable hotspot values, each read and written through the base class's
 * GetBackingValue and SetBackingValue store.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI;

public class ImageHotspots : NotifyPropertyChanged
{
    public ObservableSideable<Hotspot> PushButton
    {
        get => GetBackingValue<ObservableSideable<Hotspot>>();
        set => SetBackingValue(value);
    }

    public ObservableSideable<Hotspot> VolumeControl
    {
        get => GetBackingValue<ObservableSideable<Hotspot>>();
        set => SetBackingValue(value);
    }

    public ObservableSideable<Hotspot> SingleButton
    {
        get => GetBackingValue<ObservableSideable<Hotspot>>();
        set => SetBackingValue(value);
    }

    /// <summary>
    /// All three start as new instances, so readers never get null before data is assigned.
    /// </summary>
    public ImageHotspots()
    {
        PushButton = new ObservableSideable<Hotspot>();
        VolumeControl = new ObservableSideable<Hotspot>();
        SingleButton = new ObservableSideable<Hotspot>();
    }
}
