/*
 * Combines a target, language type, fitting, assessment and side list into one argument string.
 * generate emits "-target <key> -languagetype <key>", then the fitting output, then the assessment
 * output for the stored sides, passing the adapter through. The target, language type, fitting and
 * assessment must be non-null, or generate throws when it reaches them.
 */
using System;
using System.Collections.Generic;
using Gallavia.Audiometry;

namespace Gallavia.Speechmap
{
    //Prescription = Assessment + Fitting + Target
    public class Prescription
    {
        /// <summary>
        /// Static shortcut that builds an Assessment from the same optional arguments.
        /// </summary>
        public static Assessment Assessment( Assessment.Age age = null, Audiometry left=null, Audiometry right = null)
        {
            return new Assessment(age, left, right);
        }

        public readonly Fitting _fitting;
        public readonly ITarget _target;
        private ILanguageType _languagetype;
        private List<ISide> _sides;
        public readonly Assessment _assessment;
        public Prescription(ITarget target, ILanguageType languagetype, Fitting fitting, Assessment assessment, List<ISide>sides)
        {
            _target = target;
            _languagetype = languagetype;
            _fitting = fitting;
            _assessment = assessment;

            _sides = sides;
        }

        public Fitting fitting
        {
            get
            {
                return _fitting;
            }
        }

        public ITarget target
        {
            get
            {
                return _target;
            }
        }


        public Assessment assessment
        {
            get
            {
                return _assessment;
            }
        }

        public string generate(IAudiogramAdapter audiogramAdapter)
        {
            string txt = fitting.generate();

            // The fitting text begins with a space, so two spaces follow the language type key.
            // The assessment text is appended directly because it supplies its own leading spaces.
            return String.Format("-target {0} -languagetype {1} {2}{3}", _target.key,_languagetype.key, _fitting.generate(), _assessment.generate(audiogramAdapter,_sides));

        }
    }
}
