/*
 * Immutable link in a chain of logging scopes: each instance keeps its own text plus its
 * predecessor's flattened text, so "A" followed by "B" renders "AB".
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    internal class ImmutableScope
    {
        private readonly string scope;
        private readonly string previousScope;

        public string Scope => this.scope;

        public ImmutableScope(string newScope, ImmutableScope previous)
        {
            this.scope = newScope;
            this.previousScope = previous?.ToString() ?? "";
        }

        public override string ToString()
        {
            return this.previousScope + this.scope;
        }
    }
}
