/*
 * Disposable source of two flags: phone ASHA and LE Audio support.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android;

public interface IStreamingCompability : IDisposable
{
    bool PhoneSupportsAsha { get; }
    bool PhoneSupportsLeAudio { get; }
}
