/*
 * Holds one status code of a command: its name, numeric value and retry flag.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    public class CommandStatusCode
    {
        public string Name { get; set; }

        public int Value { get; set; }

        public bool Retry { get; set; }
    }
}
