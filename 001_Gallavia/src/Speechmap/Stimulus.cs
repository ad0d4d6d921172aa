/*
 * Catalogue entry for a stimulus, with a read-only key and title and a replaceable list of levels;
 * ToString returns the title.
 */
using System;
using System.Collections.Generic;

namespace Gallavia.Speechmap
{
    class Stimulus : IStimulus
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
        /// The getter returns the stored list itself, and the setter keeps the caller's list
        /// without copying it, so changes on either side are shared.
        /// </summary>
        public List<ILevel> levels
        {
            get
            {
                return _levels;
            }
            set
            {
                _levels = value;
            }
        }


        internal Stimulus(String key, String title, List<ILevel> levels)
        {
            _key = key;
            _title = title;
            _levels = levels;
        }

        string _key;
        string _title;
        List<ILevel> _levels;
    }
}
