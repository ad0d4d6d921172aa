/*
 * Read-only view of a curve: its ordered points and text form.
 */
using System;
using System.Collections.Generic;

namespace Gallavia.Audiometry
{
    public interface ICurve
    {
        List<IPoint> points { get; }
        String ToString();
    }
}
