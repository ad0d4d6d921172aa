/*
 * Evaluates one match statement of the form group.property operator 'pattern' against values
 * supplied by caller delegates. Evaluate wraps the statement in a ParsingData cursor, and
 * Comparison reads the property, the operator and the quoted pattern in that order, skipping
 * whitespace between them. Every helper advances the same cursor object, so each one starts where
 * the previous one stopped. The property value comes from the delegate registered under the group
 * name, and the chosen operator compares it with the pattern. Syntax errors and unknown groups
 * throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal class MatchParser
    {
        /// <summary>
        /// Called with the group name, the property name and the custom argument given to Evaluate;
        /// its return value is the string that gets compared.
        /// </summary>
        public delegate string GetPropertyValue(string group, string name, object arg);
        /// <summary>
        /// Keys are the allowed group names, matched exactly against the text before the first '.'.
        /// </summary>
        private Dictionary<string, GetPropertyValue> propertyDelegates;


        #region public
        public MatchParser(Dictionary<string, GetPropertyValue> propertyDelegates)
        {
            this.propertyDelegates = propertyDelegates;
        }

        /// <summary>
        /// Example: "Curve.Type == 'Gain'" calls the Curve delegate with ("Curve", "Type",
        /// customArgument) and returns true when that delegate yields "Gain". Text after the
        /// closing quote is not read.
        /// </summary>
        public bool Evaluate(string matchStatement, object customArgument)
        {
            var data = new ParsingData(matchStatement, customArgument);
            return Comparison(data);
        }
        #endregion

        #region private
        private const char PropertySep = '.';

        private const char PatternSep = '\'';

        /// <summary>
        /// Symbols are tried in list order and the first match wins, so "==" must stay before "=".
        /// Otherwise "==" would be taken as "=", and the second '=' would reach Pattern, which
        /// throws for a missing quote. The ~ forms use Regex.IsMatch, which matches anywhere in the
        /// value unless the pattern is anchored.
        /// </summary>
        private readonly List<ComparisionOperator> compOperators = new List<ComparisionOperator>
        {
            new ComparisionOperator {Symbol = "~", Operator = (v, p) => Regex.IsMatch(v, p)},
            new ComparisionOperator {Symbol = "!~", Operator = (v, p) => !Regex.IsMatch(v, p)},
            new ComparisionOperator {Symbol = "==", Operator = (v, p) => v == p},
            new ComparisionOperator {Symbol = "=", Operator = (v, p) => v == p},
            new ComparisionOperator {Symbol = "!=", Operator = (v, p) => v != p},
        };
        #endregion

        #region private methods
        private bool Comparison(ParsingData data)
        {
            EatWhite(data);
            string value = Property(data);

            EatWhite(data);
            var op = Operator(data);

            EatWhite(data);
            string pattern = Pattern(data);

            return op(value, pattern);
        }

        /// <summary>
        /// The group name is everything from the cursor up to the next '.', so any text there must
        /// equal a dictionary key. The property name is the run of letters and digits after the
        /// dot. For "Curve.Type ==", the key is "Curve", Index moves to 6, the scan stops at the
        /// space at 10, and prop is "Type".
        /// </summary>
        private string Property(ParsingData data)
        {
            int index = data.NextIndexOf(PropertySep);
            if (index == -1)
            {
                throw new ArgumentException(FormattableString.Invariant($"Invalid PropertyGroup, no {PropertySep} found"));
            }

            string key = data.SubstringFromCurrent(index);

            if (!propertyDelegates.Keys.Contains(key))
            {
                throw new ArgumentException(FormattableString.Invariant($"Invalid PropertyGroup {key}"));
            }

            data.Index = index + 1;

            int start = data.Index;
            for (; char.IsLetterOrDigit(data.Current); ++data)
            {
                ;
            }
            string prop = data.SubstringToCurrent(start);

            return propertyDelegates[key](key, prop, data.CustomArgument);
        }

        /// <summary>
        /// The pattern is the text between the quote at the cursor and the next quote, so it cannot
        /// itself contain a quote. Afterwards the cursor sits just past the closing quote.
        /// </summary>
        private static string Pattern(ParsingData data)
        {
            if (data.Current != PatternSep)
            {
                throw new ArgumentException(FormattableString.Invariant($"Missing string delimiter {PatternSep}"));
            }

            ++data;
            int index = data.NextIndexOf(PatternSep);
            if (index == -1)
            {
                throw new ArgumentException(FormattableString.Invariant($"Missing string delimiter {PatternSep}"));
            }

            string pattern = data.SubstringFromCurrent(index);
            data.Index = index + 1;
            return pattern;
        }

        private Func<string, string, bool> Operator(ParsingData data)
        {
            foreach (var op in compOperators)
            {
                if (!data.ContinuesWith(op.Symbol))
                {
                    continue;
                }
                data += op.Symbol.Length;
                return op.Operator;
            }

            throw new ArgumentException("Invalid operator!");
        }

        /// <summary>
        /// HasMore is checked first, so reaching the end of the statement ends the loop instead of
        /// reading past the last character.
        /// </summary>
        private static void EatWhite(ParsingData data)
        {
            for (; data.HasMore && char.IsWhiteSpace(data.Current); ++data)
            {
                ;
            }
        }
        #endregion

        #region private classes
        /// <summary>
        /// ParsingData is a reference type, so the + and ++ operators below change the Index of the
        /// one instance all helpers hold. This shared cursor is how the parsing steps pass their
        /// position on.
        /// </summary>
        private class ParsingData
        {
            public object CustomArgument { get; private set; }
            public int Index { get; set; }
            public string Statement { get; private set; }
            public char Current => Statement[Index];
            public bool HasMore => Index < Statement.Length;

            public ParsingData(string statement, object arg)
            {
                Statement = statement;
                Index = 0;
                CustomArgument = arg;
            }
            public int NextIndexOf(char c)
            {
                return Statement.IndexOf(c, Index);
            }
            public bool ContinuesWith(string str)
            {
                return Statement.Substring(Index).StartsWith(str, StringComparison.Ordinal);
            }
            /// <summary>
            /// Returns the characters from Index up to, but not including, endIndex.
            /// SubstringToCurrent is the mirror: from startIndex up to Index.
            /// </summary>
            public string SubstringFromCurrent(int endIndex)
            {
                return Statement.Substring(Index, endIndex - Index);
            }
            public string SubstringToCurrent(int startIndex)
            {
                return Statement.Substring(startIndex, Index - startIndex);
            }

            public static ParsingData operator +(ParsingData d1, int i2)
            {
                d1.Index += i2;
                return d1;
            }
            public static ParsingData operator ++(ParsingData d1)
            {
                ++d1.Index;
                return d1;
            }
        }

        private class ComparisionOperator
        {
            public string Symbol { get; set; }
            public Func<string, string, bool> Operator { get; set; }
        }
        #endregion
    }
}
