/*
 * Catalogue entry for a mode: a read-only key and title plus replaceable lists of the instruments,
 * stimuli, targets, RECD types and RECD earpieces offered with it. Each getter returns the stored
 * list itself, so a caller that adds or removes items changes this mode's contents. Each setter
 * swaps in the caller's list without copying it.
 */
using System;
using System.Collections.Generic;

namespace Gallavia.Speechmap
{
    class Mode : IMode
    {
        public override String ToString()
        {
            return _title;
        }

        public string key
        {
            get { return _key; }
        }

        public string title
        {
            get { return _title; }
        }

        public List<IInstrument> instruments
        {
            get { return _instruments; }
            set { _instruments = value; }
        }

        public List<IStimulus> stimuli
        {
            get { return _stimuli; }
            set { _stimuli = value; }
        }

        public List<ITarget> targets
        {
            get { return _targets; }
            set { _targets = value; }
        }
        public List<IRECDType> recdtypes
        {
            get { return _recdtypes; }
            set { _recdtypes = value; }
        }

        public List<IRECDEarpiece> recdearpieces
        {
            get { return _recdearpieces; }
            set { _recdearpieces = value; }
        }


        /// <summary>
        /// Lists are stored as passed, including null, so a getter returns null whenever the
        /// constructor was given null.
        /// </summary>
        internal Mode(String key, String title, List<IInstrument> instruments, List<IStimulus> stimuli, List<ITarget> targets, List<IRECDType> recdtypes, List<IRECDEarpiece> recdearpieces)
        {
            _key = key;
            _title = title;
            _instruments = instruments;
            _stimuli = stimuli;
            _targets = targets;
            _recdtypes = recdtypes;
            _recdearpieces = recdearpieces;
        }


        string _key;
        string _title;

        List<IInstrument> _instruments;

        List<IStimulus> _stimuli;

        List<ITarget> _targets;

        List<IRECDType> _recdtypes;
        List<IRECDEarpiece> _recdearpieces;
    }
}
