/*
 * Pairs a name with a Lazy that runs the given generator at most once, on first Value.
 */
using System;

namespace Syrora.MpConfig.Composition;

public class NamedClass<T>
    : INamedClass<T>
{
    public NamedClass(Func<T> instanceGenerator, string name)
    {
        Name = name;
        Instance = new Lazy<T>(instanceGenerator);
    }

    public string Name { get; private set; }

    public Lazy<T> Instance { get; private set; }
}
