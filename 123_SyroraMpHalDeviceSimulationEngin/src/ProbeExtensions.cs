/*
 * Records named signal values as probes, but only when the caller's list of requested names
 * contains that exact name. Each overload picks the probe type from the value's shape and element
 * type, copying the sequences into arrays (jagged arrays for matrices) at call time. A null name
 * list adds nothing. A null value is skipped for complex data but recorded as an EmptyProbe for
 * double data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    internal static class ProbeExtensions
    {
        public static void AddProbe(this ICollection<Probe> probePoints, string[] probeNames, string probeName, IEnumerable<IEnumerable<Complex>> value)
        {
            // Array.IndexOf uses string equality, so matching is case-sensitive, and a name listed
            // twice still adds one probe per call.
            if (probeNames != null && value != null)
                if (Array.IndexOf(probeNames, probeName) >= 0)
                    probePoints.Add(new ComplexMatrixProbe
                    {
                        Name = probeName,
                        Value = value.Select(row => row.ToArray()).ToArray()
                    });
        }

        public static void AddProbe(this ICollection<Probe> probePoints, string[] probeNames, string probeName, IEnumerable<Complex> value)
        {
            if (probeNames != null && value != null)
                if (Array.IndexOf(probeNames, probeName) >= 0)
                    probePoints.Add(new ComplexVectorProbe
                    {
                        Name = probeName,
                        Value = value.ToArray()
                    });
        }

        public static void AddProbe(this ICollection<Probe> probePoints, string[] probeNames, string probeName, IEnumerable<IEnumerable<double>> value)
        {
            if (probeNames != null)
                if (Array.IndexOf(probeNames, probeName) >= 0)
                {
                    // Unlike the complex overloads, a requested double probe with no value is
                    // still added, marking the name as present but empty.
                    if (value == null)
                    {
                        probePoints.Add(new EmptyProbe { Name = probeName });
                        return;
                    }

                    // Each row is copied into its own array, so later changes to the source rows
                    // do not reach the probe.
                    probePoints.Add(new DoubleMatrixProbe
                    {
                        Name = probeName,
                        Value = value.Select(row => row.ToArray()).ToArray()
                    });
                }
        }

        public static void AddProbe(this ICollection<Probe> probePoints, string[] probeNames, string probeName, IEnumerable<double> value)
        {
            if (probeNames != null)
                if (Array.IndexOf(probeNames, probeName) >= 0)
                {
                    if (value == null)
                    {
                        probePoints.Add(new EmptyProbe { Name = probeName });
                        return;
                    }

                    probePoints.Add(new DoubleVectorProbe
                    {
                        Name = probeName,
                        Value = value.ToArray()
                    });
                }
        }
    }
}
