/*
 * Holds a fast view's bytes and format without allowing changes. The bytes are copied into a
 * private array on construction, a null input becomes an empty array, and Clone builds a new copy
 * from that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// A fast view (a printable picture of a session) and its format.
    /// </summary>
    public class OasFastViewData : IOasFastViewData
    {
        private readonly byte[] data;

        public OasFastViewData(IEnumerable<byte> data, OasFastViewFormat format)
        {
            this.data = data == null ? new byte[0] : data.ToArray();
            Format = format;
        }

        public IReadOnlyList<byte> Data
        {
            get { return data; }
        }

        public OasFastViewFormat Format { get; private set; }

        public object Clone()
        {
            return new OasFastViewData(data, Format);
        }
    }
}
