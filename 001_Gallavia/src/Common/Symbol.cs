namespace Gallavia.Common
{
    internal class Symbol : ISymbol
    {
        // private fields
        private string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="Symbol"/> class.
        /// </summary>
        /// <param name="name">The name of the symbol.</param>
        public Symbol(string name)
        {
            // The name is stored unchecked, so a null here makes ToString return null.
            _name = name;
        }

        /// <summary>
        /// Gets the name of the symbol.
        /// </summary>
        /// <value>The name of the symbol.</value>
        public string name
        {
            get { return _name; }
        }

        /// <summary>
        /// Determines whether the specified symbol is equal to the current symbol.
        /// </summary>
        /// <param name="symbol">The symbol to compare.</param>
        /// <returns>true if the specified symbol equals the current symbol; otherwise, false.</returns>
        public bool isEqual(ISymbol symbol)
        {
            // Names are compared ordinally and case-sensitively, so "A" and "a" differ; a null
            // name on this symbol or a null argument throws.
            return name.Equals(symbol.name);
        }

        /// <summary>
        /// Returns a string representation of the symbol.
        /// </summary>
        /// <returns>The string representation of the symbol.</returns>
        public override string ToString()
        {
            return _name;
        }
    }
}
