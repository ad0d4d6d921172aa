/*
 * Catalogue entry for a hearing instrument, with a read-only key and title and a replaceable list
 * of venting options. Fitting emits the key after "-leftinstrument" or "-rightinstrument".
 */
using System;
using System.Collections.Generic;

namespace Gallavia.Speechmap
{
    class Instrument : IInstrument
    {
        override public String ToString()
        {
            return _title;
        }

        public string key
        {
            get
            {
                return _key;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }
        }

        /// <summary>
        /// The getter hands out the stored list itself, and the setter keeps the caller's list
        /// without copying, so later changes on either side are shared.
        /// </summary>
        public List<IVenting> ventings
        {
            get
            {
                return _ventings;
            }
            set
            {
                _ventings = value;
            }
        }

        internal Instrument(String key, String title, List<IVenting> ventings)
        {
            _key = key;
            _title = title;
            _ventings = ventings;
        }

        string _key;
        string _title;
        List<IVenting> _ventings;
    }
}
