/*
 * FastView payload: bytes exposed read-only as IReadOnlyList<byte> with a format tag, cloneable;
 * Unknown is 0 and so is the default format.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public enum OasFastViewFormat
    {
        Unknown = 0,
        Pdf,
        Rtf,
        Jpg
    }

    public interface IOasFastViewData : ICloneable
    {
        IReadOnlyList<byte> Data { get; }
        OasFastViewFormat Format { get; }
    }
}
