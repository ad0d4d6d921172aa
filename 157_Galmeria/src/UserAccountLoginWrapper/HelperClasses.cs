/*
 * Defines immutable login result types: a user-details record and a token wrapper, each with value
 * equality, plus two exception types that differ only by name. In both records, ==, != and
 * Equals(object) all lead to the typed Equals, so every comparison agrees, and each hash code uses
 * only the fields Equals compares.
 */
using System;
using Galmeria.UserAccountLoginWrapper;

namespace Galmeria.UserAccountLoginWrapper
{
    public sealed class LoggedUserDetails : IEquatable<LoggedUserDetails>
    {
        /// <summary>
        /// Being internal, only code in this assembly can create instances, and the values are
        /// stored exactly as passed, with no null checks.
        /// </summary>
        internal LoggedUserDetails(string email, string username, bool isHcp, string userRegion, string userCountry, string oid)
        {
            Username = username;
            IsHcp = isHcp;
            Email = email;
            UserRegion = userRegion;
            UserCountry = userCountry;
            Oid = oid;
        }

        public string Email { get; }

        public string Username { get; }

        public bool IsHcp { get; }

        public string UserRegion { get; }

        public string UserCountry { get; }

        public string Oid { get; }

        public bool Equals(LoggedUserDetails other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // Only Email, Username and IsHcp decide equality, so two instances that differ only in
            // region, country or Oid compare equal.
            return Email == other.Email &&
                   Username == other.Username &&
                   IsHcp == other.IsHcp;
        }

        public override bool Equals(object other)
        {
            return Equals(other as LoggedUserDetails);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields as Equals, so equal objects get equal hashes; the
            // multiply-by-397 then XOR steps make the field order matter.
            return (Email.GetHashCode() * 397 ^ Username.GetHashCode()) * 397 ^ IsHcp.GetHashCode();
        }

        public static bool operator ==(LoggedUserDetails a, LoggedUserDetails b)
        {
            // The static object.Equals returns true when both are null and false when one is null,
            // and otherwise calls the virtual Equals, so neither operator dereferences null.
            return Equals(a, b);
        }

        public static bool operator !=(LoggedUserDetails a, LoggedUserDetails b)
        {
            return !Equals(a, b);
        }
    }

    /// <summary>
    /// Offers the three usual constructors, with an optional message and inner exception, and adds
    /// no members of its own.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException() : base()
        {
        }

        public NetworkException(string message) : base(message)
        {
        }

        public NetworkException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ResetPasswordRequestedException : Exception
    {
        public ResetPasswordRequestedException() : base()
        {
        }

        public ResetPasswordRequestedException(string message) : base(message)
        {
        }

        public ResetPasswordRequestedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public sealed class Token : IEquatable<Token>
    {
        public string Value { get; }

        public Token(string value)
        {
            // Rejects null, empty and whitespace-only input, so "  " throws, and every Token
            // therefore holds a non-blank Value.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Token value cannot be null or whitespace string", nameof(value));
            }

            Value = value;
        }

        public bool Equals(Token other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // String == is ordinal and case-sensitive, so tokens "Abc" and "abc" are not equal.
            return Value == other.Value;
        }

        public override bool Equals(object other)
        {
            return Equals(other as Token);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public static bool operator ==(Token a, Token b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(Token a, Token b)
        {
            return !Equals(a, b);
        }
    }
}
