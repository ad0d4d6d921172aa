/*
 * Holds a client's age and the audiometry for each ear, and renders them as argument text.
 * generate writes " -age <months>" when an age is set. It then walks the supplied side list and
 * appends the left or right Audiometry output for each side whose key matches, passing the same
 * audiogram adapter down. Age stores only a month count, and Years and Months are its only public
 * ways to build one.
 */
using Gallavia.Audiometry;
using System;
using System.Collections.Generic;

namespace Gallavia.Speechmap
{
    public class Assessment
    {
        private Age _age;
        private Audiometry _left;
        private Audiometry _right;

        /// <summary>
        /// Factory that passes every argument unchanged to the Audiometry constructor; only the
        /// hearing-level curve is required.
        /// </summary>
        public static Audiometry Audiometry(ICurve hlCurve, ICurve bcCurve = null, ICurve uclCurve = null, RECD recd = null, ICurve nhlehl = null, ICurve splthreshold = null, ICurve splucl = null)
        {
            return new Audiometry(hlCurve, bcCurve, uclCurve, recd, nhlehl, splthreshold, splucl);
        }

        public string generate(IAudiogramAdapter audiogramAdapter, List<ISide> _sides)
        {
            string txt = "";

            txt += _age == null ? "" : String.Format(" -age {0}", _age.generate());

            // Output follows the order of _sides, and a side listed twice is written twice; keys
            // other than "left" and "right" add nothing.
            foreach (ISide side in _sides)
            {
                if (side.key == "left")
                    txt += _left == null ? "" : String.Format(" {0}", _left.generate(side, audiogramAdapter));

                if (side.key == "right")
                    txt += _right == null ? "" : String.Format(" {0}", _right.generate(side, audiogramAdapter));
            }

            return txt;
        }

        public class Age
        {
            private int _months;

            public static Age Years(int years)
            {
                // Years are stored as months, so Years(3) keeps 36 and generate later writes "36".
                return new Age(years * 12);
            }

            public static Age Months(int months)
            {
                return new Age(months);
            }

            public string generate()
            {
                return _months.ToString();
            }

            private Age(int months)
            {
                _months = months;
            }

            public int AgeYears
            {
                get
                {
                    // _months / 12 is integer division, so the fraction is dropped before the
                    // decimal cast; both 30 and 35 months yield 2.
                    decimal decyr = (decimal)(_months / 12);
                    return (int)Math.Round(decyr, 0);
                }
            }

            public int AgeMonths
            {
                get
                {
                    return _months;
                }
            }
        }



        /// <summary>
        /// Every part is optional, and generate skips a null age or a null audiometry for either
        /// ear.
        /// </summary>
        public Assessment(Assessment.Age age = null, Audiometry left = null, Audiometry right = null)
        {
            _age = age;
            _left = left;
            _right = right;
        }

        public Audiometry LeftAudiometry
        {
            get
            {
                return _left;
            }
        }

        public Audiometry RightAudiometry
        {
            get
            {
                return _right;
            }

        }
        
        public Age ClientAge
        {
            get
            {
                return _age;
            }

        }

    }
}
