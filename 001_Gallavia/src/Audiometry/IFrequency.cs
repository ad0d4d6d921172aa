/*
 * Frequency contract: a value in hertz plus a text form.
 */
using System;

namespace Gallavia.Audiometry
{
    public interface IFrequency
    {
        float hz { get; }
        String ToString();
    }
}
