using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    /// <summary>
    /// Implements a simple match parser.
    /// </summary>
    internal class MatchParser
    {
        /// <summary>
        /// The ComparisionOperator.
        /// </summary>
        private readonly List<ComparisionOperator> compOperators = new List<ComparisionOperator>
                                                                          {
                                                                              new ComparisionOperator { Symbol = "~", Operator = (v, p) => Regex.IsMatch(v, p), },
                                                                              new ComparisionOperator { Symbol = "!~", Operator = (v, p) => !Regex.IsMatch(v, p), },
                                                                              new ComparisionOperator { Symbol = "==", Operator = (v, p) => v == p, },
                                                                              new ComparisionOperator { Symbol = "=", Operator = (v, p) => v == p, },
                                                                              new ComparisionOperator { Symbol = "!=", Operator = (v, p) => v != p, }
                                                                          };

        /// <summary>
        /// The propertyDelegates.
        /// </summary>
        private Dictionary<string, GetPropertyValue> propertyDelegates;

        /// <summary>
        /// Initializes a new instance of the <see cref="MatchParser"/> class.
        /// </summary>
        /// <param name="propertyDelegates">The property delegates.</param>
        public MatchParser(Dictionary<string, GetPropertyValue> propertyDelegates)
        {
            // The dictionary is kept by reference; keys are the property groups accepted before
            // the '.'.
            this.propertyDelegates = propertyDelegates;
        }

        /// <summary>
        /// The PropertySep.
        /// </summary>
        private const char PropertySep = '.';

        /// <summary>
        /// The PatternSep.
        /// </summary>
        private const char PatternSep = '\'';

        /// <summary>
        /// Evaluates the specified match statement.
        /// </summary>
        /// <param name="matchStatement">The match statement.</param>
        /// <param name="customArgument">The custom argument.</param>
        /// <returns>true if a match statement is true.</returns>
        public bool Evaluate(string matchStatement, object customArgument)
        {
            // The grammar is group.name, then an operator, then a 'quoted' pattern, e.g.
            // "Hi.Family ~ 'abc'". Text after the closing quote is ignored.
            ParsingData data = new ParsingData(matchStatement, customArgument);
            return this.Comparison(data);
        }

        /// <summary>
        /// The GetPropertyValue.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="name">The name.</param>
        /// <param name="arg">The arg.</param>
        /// <returns>The value of the property.</returns>
        public delegate string GetPropertyValue(string group, string name, object arg);

        /// <summary>
        /// COmpares the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a boolean.</returns>
        private bool Comparison(ParsingData data)
        {
            // Leading whitespace is skipped, but no whitespace is allowed between the group, the
            // '.' and the name.
            EatWhite(data);
            var prop = this.Property(data);
            EatWhite(data);
            var op = this.Operator(data);
            EatWhite(data);
            // The pattern is taken verbatim between quotes, so it cannot contain a quote character
            // itself.
            var pattern = Pattern(data);
            // The property value is the left operand and the pattern the right; for ~ and !~ the
            // pattern is a regular expression.
            return op(prop, pattern);
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="data">The parsing data.</param>
        /// <returns>The value of the Property.</returns>
        /// <exception cref="System.ArgumentException">
        /// Invalid PropertyGroup, no {0} found-PropertyGroup
        /// or
        /// Invalid PropertyGroup {0}-PropertyGroup.
        /// </exception>
        private string Property(ParsingData data)
        {
            // The group ends at the first '.' after the current index, so a group name cannot
            // contain '.'.
            var propNextIndex = data.NextIndexOf(PropertySep);

            if (propNextIndex == -1)
            {
                throw new ArgumentException($"Invalid PropertyGroup, no {PropertySep} found");
            }

            var group = data.SubstringFromCurrent(propNextIndex);

            // Group lookup is case-sensitive, using the dictionary's comparer.
            if (!this.propertyDelegates.Keys.Contains(group))
            {
                throw new ArgumentException($"Invalid PropertyGroup {group}");
            }

            data.Index = propNextIndex + 1;
            var name_start = data.Index;

            // The name ends at the first character that is not a letter or digit, e.g. "Hi.Name="
            // stops before '='. Current throws IndexOutOfRangeException if the statement ends
            // right after the name.
            while (char.IsLetterOrDigit(data.Current))
            {
                ++data;
            }

            // The name may be empty, e.g. "Hi. ='x'", and is passed to the delegate as is.
            var properety = data.SubstringToCurrent(name_start);

            return this.propertyDelegates[group](group, properety, data.CustomArgument);
        }

        /// <summary>
        /// Get the pattern.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="System.ArgumentException">
        /// Missing string delimiter PatternSep-Pattern
        /// or
        /// Missing string delimiter PatternSep-Pattern.
        /// </exception>
        /// <returns>Returns a pattern.</returns>
        private static string Pattern(ParsingData data)
        {
            // Current throws IndexOutOfRangeException when the statement ends before the pattern.
            if (data.Current != PatternSep)
            {
                throw new ArgumentException($"Missing string delimiter {PatternSep}");
            }

            ++data;

            var patNextIndex = data.NextIndexOf(PatternSep);

            if (patNextIndex == -1)
            {
                throw new ArgumentException($"Missing string delimiter {PatternSep}");
            }

            // The closing quote is excluded and skipped; an empty pattern '' is valid.
            var pat = data.SubstringFromCurrent(patNextIndex);
            data.Index = patNextIndex + 1;
            return pat;
        }

        /// <summary>
        /// ges the operator.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="System.ArgumentException">Invalid operator!.</exception>
        /// <returns>The operator.</returns>
        private Func<string, string, bool> Operator(ParsingData data)
        {
            // List order decides ties: "!~" is checked before "!=", and "==" is matched before
            // "=", so "==" is not read as "=" followed by a pattern starting with '='.
            foreach (var op in this.compOperators)
            {
                if (data.ContinuesWith(op.Symbol))
                {
                    data += op.Symbol.Length;
                    return op.Operator;
                }
            }

            throw new ArgumentException("Invalid operator!");
        }

        /// <summary>
        /// Eats the white.
        /// </summary>
        /// <param name="data">The data.</param>
        private static void EatWhite(ParsingData data)
        {
            // HasMore guards Current here only; the other readers index without a bounds check.
            while (data.HasMore && char.IsWhiteSpace(data.Current))
            {
                ++data;
            }
        }

        /// <summary>
        /// Holds the parsing data.
        /// </summary>
        private class ParsingData
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ParsingData"/> class.
            /// </summary>
            /// <param name="statement">The statement.</param>
            /// <param name="arg">The argument.</param>
            public ParsingData(string statement, object arg)
            {
                this.Statement = statement;
                this.Index = 0;
                this.CustomArgument = arg;
            }

            /// <summary>
            /// Gets the index of the next.
            /// </summary>
            /// <param name="c">The Index.</param>
            /// <returns>Returns the next index.</returns>
            public int NextIndexOf(char c)
            {
                // Returns -1 when the character is not found, and callers treat -1 as a syntax
                // error.
                return this.Statement.IndexOf(c, this.Index);
            }

            /// <summary>
            /// Check for next char.
            /// </summary>
            /// <param name="str">The str.</param>
            /// <returns>Returns true if the continues with str.</returns>
            public bool ContinuesWith(string str)
            {
                // Ordinal comparison makes operator matching culture-independent.
                return this.Statement.Substring(this.Index).StartsWith(str, StringComparison.Ordinal);
            }

            /// <summary>
            /// Substring from the current index to end index.
            /// </summary>
            /// <param name="endIndex">The end index.</param>
            /// <returns>Returns the substring.</returns>
            public string SubstringFromCurrent(int endIndex)
            {
                // Assumes endIndex is not less than Index; callers pass results of NextIndexOf
                // from Index.
                return this.Statement.Substring(this.Index, endIndex - this.Index);
            }

            /// <summary>
            /// Substring to the current index to start index.
            /// </summary>
            /// <param name="startIndex">The start Index.</param>
            /// <returns>Returns the substring.</returns>
            public string SubstringToCurrent(int startIndex)
            {
                return this.Statement.Substring(startIndex, this.Index - startIndex);
            }

            /// <summary>
            /// Performs the operator + on d1 and increments it by i2.
            /// </summary>
            /// <param name="d1">The d1.</param>
            /// <param name="i2">The i2.</param>
            /// <returns>Returns the ParsingData.</returns>
            public static ParsingData operator +(ParsingData d1, Int32 i2)
            {
                // Mutates and returns the same instance, so "data += n" advances the shared parser
                // position.
                d1.Index += i2;
                return d1;
            }

            /// <summary>
            /// The pre successor.
            /// </summary>
            /// <param name="d1">The d1.</param>
            /// <returns>Returns the ParsingData.</returns>
            public static ParsingData operator ++(ParsingData d1)
            {
                // Mutates the instance in place rather than creating a new one.
                d1.Index++;
                return d1;
            }

            /// <summary>
            /// Gets or sets the custom argument.
            /// </summary>
            /// <value>
            /// The custom argument.
            /// </value>
            public object CustomArgument { get; private set; }

            /// <summary>
            /// Gets or sets the index.
            /// </summary>
            /// <value>
            /// Statment index.
            /// </value>
            public int Index { get; set; }

            /// <summary>
            /// Gets the statement.
            /// </summary>
            /// <value>
            /// The statement.
            /// </value>
            public string Statement { get; private set; }

            /// <summary>
            /// Gets the current char.
            /// </summary>
            /// <value>
            /// The current.
            /// </value>
            public char Current => this.Statement[this.Index];

            /// <summary>
            /// Gets a value indicating whether this instance has more.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance has more; otherwise, <c>false</c>.
            /// </value>
            public bool HasMore => this.Index < this.Statement.Length;
        }

        /// <summary>
        /// Holds the comparison operator.
        /// </summary>
        private class ComparisionOperator
        {
            /// <summary>
            /// Gets or sets the symbol.
            /// </summary>
            /// <value>
            /// The symbol.
            /// </value>
            public string Symbol { get; set; }

            /// <summary>
            /// Gets or sets the operator.
            /// </summary>
            /// <value>
            /// The operator.
            /// </value>
            public Func<string, string, bool> Operator { get; set; }
        }
    }
}
