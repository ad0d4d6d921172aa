// Stand-in for the Burn engine's condition evaluation: variables (set, non-empty and not 0 is true), quoted strings,
// numbers and v-versions, the comparisons = <> < > <= >=, NOT, AND, OR and parentheses.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WixToolset.BootstrapperApplicationApi
{
    internal sealed class ConditionParser
    {
        private readonly List<string> tokens = new List<string>();
        private readonly Func<string, string> variable;
        private int position;

        public ConditionParser(string condition, Func<string, string> variable)
        {
            this.variable = variable;
            // Only = <> < > <= >= and parentheses are split out as operators. The engine also
            // accepts the case-insensitive ~ forms and the ><, << and >> operators, but none of
            // these is recognised here.
            foreach (Match match in Regex.Matches(condition ?? string.Empty, "\"[^\"]*\"|<>|<=|>=|[=<>()]|[^\\s=<>()\"]+"))
            {
                tokens.Add(match.Value);
            }
        }

        /// <summary>
        /// An empty condition is true, as for the engine.
        /// </summary>
        public bool Evaluate()
        {
            if (tokens.Count == 0) return true;
            var result = Or();
            if (position != tokens.Count) throw new FormatException("Unexpected '" + tokens[position] + "' in condition.");
            return result;
        }

        private string Peek => position < tokens.Count ? tokens[position] : null;

        private bool Accept(string keyword)
        {
            if (Peek != null && Peek.Equals(keyword, StringComparison.OrdinalIgnoreCase)) { position++; return true; }
            return false;
        }

        private bool Or()
        {
            var result = And();
            while (Accept("OR")) result = And() | result;
            return result;
        }

        private bool And()
        {
            var result = Unary();
            while (Accept("AND")) result = Unary() & result;
            return result;
        }

        private bool Unary()
        {
            if (Accept("NOT")) return !Unary();
            if (Accept("("))
            {
                var inner = Or();
                if (!Accept(")")) throw new FormatException("Missing ')' in condition.");
                return inner;
            }

            var left = Operand(out var leftIsVariable);
            var op = Peek;
            if (op == "=" || op == "<>" || op == "<" || op == ">" || op == "<=" || op == ">=")
            {
                position++;
                var right = Operand(out _);
                int compared = Compare(left, right);
                switch (op)
                {
                    case "=": return compared == 0;
                    case "<>": return compared != 0;
                    case "<": return compared < 0;
                    case ">": return compared > 0;
                    case "<=": return compared <= 0;
                    default: return compared >= 0;
                }
            }

            return leftIsVariable ? !string.IsNullOrEmpty(left) && left != "0" : !string.IsNullOrEmpty(left);
        }

        private string Operand(out bool isVariable)
        {
            var token = Peek ?? throw new FormatException("Condition ends too early.");
            position++;
            isVariable = false;
            if (token.StartsWith("\"")) return token.Trim('"');
            if (char.IsDigit(token[0]) || IsVersion(token)) return token;
            isVariable = true;
            return variable(token);
        }

        private static bool IsVersion(string value) => value != null && value.Length > 1 && (value[0] == 'v' || value[0] == 'V') && char.IsDigit(value[1]);

        private static int Compare(string left, string right)
        {
            if (left == null || right == null) return left == right ? 0 : (left == null ? -1 : 1);
            if (long.TryParse(left, out var l) && long.TryParse(right, out var r)) return l.CompareTo(r);
            if (IsVersion(left) || IsVersion(right)) return VerUtil.CompareStringVersions(left, right, true);
            return string.CompareOrdinal(left, right);
        }
    }
}
