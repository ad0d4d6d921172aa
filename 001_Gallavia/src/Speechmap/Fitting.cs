/*
 * Collects the optional transducer, per-ear instrument and venting, and binaural choices, and
 * renders their keys as flags for the prescription text.
 */
using System;

namespace Gallavia.Speechmap
{
    public class Fitting
    {
        public Fitting(ITransducer transducer = null, IInstrument left = null, IVenting leftVenting = null, IInstrument right = null, IVenting rightVenting = null, IBinaural binaural = null)
        {
            _transducer = transducer;
            _left = left;
            _leftventing = leftVenting;
            _right = right;
            _rightventing = rightVenting;
            _binaural = binaural;
        }

        public string generate()
        {
            // Each absent part becomes an empty string but keeps its separating space, so with
            // only a transducer keyed "t" the result is " -transducer t" followed by five spaces;
            // parts always appear in this fixed order.
            return String.Format(" {0} {1} {2} {3} {4} {5}",

                _transducer == null ? "" : String.Format("-transducer {0}", _transducer.key),
                _left == null ? "" : String.Format("-leftinstrument {0}", _left.key),
            _leftventing == null ? "" : String.Format("-leftventing {0}", _leftventing.key),
                _right == null ? "" : String.Format("-rightinstrument {0}", _right.key),
            _rightventing == null ? "" : String.Format("-rightventing {0}", _rightventing.key),
                _binaural == null ? "" : String.Format("-binaural {0}", _binaural.key)
                );
        }

        private ITransducer _transducer;
        private IInstrument _left;
        private IVenting _leftventing;
        private IInstrument _right;
        private IVenting _rightventing;
        private IBinaural _binaural;

        /// <summary>
        /// Only the two instruments are exposed as properties; the other choices appear only in
        /// generate's output.
        /// </summary>
        public IInstrument LeftInstrument
        {
            get { return _left; }
        }
        public IInstrument RightInstrument
        {
            get { return _right; }
        }

    }
}
