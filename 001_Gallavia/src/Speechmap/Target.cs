/*
 * Catalogue entry for a prescription target: a read-only key and title plus lists of the
 * transducers, language types and binaural options it offers. Prescription writes the key after
 * "-target".
 */
using System;
using System.Collections.Generic;

namespace Gallavia.Speechmap
{
    class Target : ITarget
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
        /// These list properties have no setters, but each returns the stored list, so its contents
        /// can still be changed through the returned reference.
        /// </summary>
        public List<ITransducer> transducers
        {
            get { return _transducers; }
        }

        public List<ILanguageType> languagetypes
        {
            get { return _languagetypes; }
        }

        public List<IBinaural> binaural
        {
            get { return _binaural; }
        }

        internal Target(String key, String title, List<ITransducer> transducers, List<ILanguageType> languagetypes, List<IBinaural> binaural)
        {
            _key = key;
            _title = title;
            _transducers = transducers;
            _languagetypes = languagetypes;
            _binaural = binaural;
        }

        string _key;
        string _title;
        List<ITransducer> _transducers;
        List<ILanguageType> _languagetypes;
        List<IBinaural> _binaural;
    }
}
