using System;

namespace Syrora.MpHal.HearingInstrumentCore.Composition
{
#if false // duplicate of the public INamedClass<T> in INamedClass.cs, which is the one built
    internal interface INamedClass<T>
    {
        Lazy<T> Instance { get; }
        string Name { get; }
    }
#endif

    /// <summary>
    /// The factory runs on the first read of Instance.Value, and the result is cached per
    /// NamedClass.
    /// </summary>
    public class NamedClass<T> : INamedClass<T>
    {
        public NamedClass(Func<T> instanceGenerator, string name)
        {
            Name = name;
            Instance = new Lazy<T>(instanceGenerator);
        }

        public string Name { get; private set; }

        public Lazy<T> Instance { get; private set; }
    }
}
