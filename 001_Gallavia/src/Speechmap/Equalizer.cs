/*
 * Implements IEqualizer with no members beyond an empty public constructor.
 */
using Newtonsoft.Json.Linq;
using Gallavia.Exceptions;
using Newtonsoft.Json;

namespace Gallavia.Speechmap
{
    internal class Equalizer : IEqualizer
    {
        public Equalizer()
        { }
    }
}
