/*
 * Read-only IFastView over a module-API FastView; Data passes through unchanged and Format is
 * mapped by its integer value.
 */
using System;
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class FastViewWrapper : IFastView
    {
        private readonly FastView fastView;

        public FastViewWrapper(FastView fastView)
        {
            this.fastView = fastView;
        }

        public NoahFastViewDataFormat Format => MapFormat(fastView.Format);
        public byte[] Data => fastView.Data;

        private static NoahFastViewDataFormat MapFormat(FastViewDataFormat format)
        {
            var value = (int)format;
            // Values 0 to 3 cast straight across; any other value throws
            // ArgumentOutOfRangeException when Format is read, not at construction.
            if (value < 0 || value > 3)
            {
                throw new ArgumentOutOfRangeException($"{nameof(format)}: {format}");
            }

            return (NoahFastViewDataFormat)value;
        }
    }
}
