/*
 * Parses a semicolon-separated key=value connection string, such as "Name=Usb; SerialNo=7;
 * Port=5". The well-known keys become properties, and any other keys stay in Keys. Two keys are
 * equal when medium name and serial number match, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syrora.MpHal.ChipService.Test")]
namespace Syrora.MpHal.ChipService;

public sealed class MediumKey : IEquatable<MediumKey>
{
    private static readonly char[] paramSplit = new[] { ';' };

    internal MediumKey(string mediumConnectionString)
    {
        if (string.IsNullOrWhiteSpace(mediumConnectionString))
        {
            throw new ArgumentNullException(nameof(mediumConnectionString));
        }

        var parameters = new Dictionary<string, string>();

        // Empty segments, for example from a trailing ';', are dropped; a value containing '='
        // splits into more than two parts and fails the length check below.
        var keyValuePairs = mediumConnectionString.Split(paramSplit, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('='));

        foreach (var keyValuePair in keyValuePairs)
        {
            if (keyValuePair.Length != 2)
            {
                throw new FormatException("The string is wrongly formatted.");
            }

            // Key names are trimmed and upper-cased, so "name" and "NAME" collide and
            // Dictionary.Add throws on the duplicate.
            parameters.Add(keyValuePair[0].Trim().ToUpperInvariant(), keyValuePair[1].Trim());
        }

        this.MediumName = ExtractKey(parameters, "NAME", "Medium name");
        this.Participant = ExtractKey(parameters, "PARTICIPANT");
        this.RemoteAssistanceId = ExtractKey(parameters, "REMOTEASSISTANCEID");
        this.SerialNo = ExtractKey(parameters, "SERIALNO", "Serial number");

        // Port stays null when it is missing or cannot be parsed as a ulong.
        if (ulong.TryParse(ExtractKey(parameters, "PORT") ?? string.Empty, NumberStyles.Any, CultureInfo.InvariantCulture, out ulong port))
        {
            this.Port = port;
        }

        this.Protocol = ExtractKey(parameters, "PROTOCOL");
        // After the ExtractKey calls, only the unrecognised parameters remain here.
        this.Keys = parameters;
    }

    internal string MediumName { get; }

    internal string Participant { get; }

    internal string RemoteAssistanceId { get; }

    internal string Protocol { get; }

    internal ulong? Port { get; }

    internal string SerialNo { get; }

    internal Dictionary<string, string> Keys { get; private set; }

    /// <summary>
    /// Removes the key, found or not, so it never appears in Keys. Passing keyString makes the key
    /// required and raises FormatException when it is absent; otherwise a missing key yields null.
    /// </summary>
    private static string? ExtractKey(IDictionary<string, string> keys, string key, string? keyString = null)
    {
        if (!keys.TryGetValue(key, out string? value))
        {
            if (keyString != null)
            {
                throw new FormatException(keyString + " is missing");
            }
        }

        keys.Remove(key);
        return value;
    }

    public override bool Equals(object? obj)
    {
        var other = obj as MediumKey;
        return this.Equals(other);
    }

    /// <summary>
    /// Hashes the same two fields case-insensitively that Equals compares, keeping equal keys in
    /// the same hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
        return StringComparer.OrdinalIgnoreCase.GetHashCode(this.MediumName) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.SerialNo);
    }

    public bool Equals(MediumKey? other)
    {
        return other != null &&
               string.Equals(this.MediumName, other.MediumName, StringComparison.OrdinalIgnoreCase) &&
               string.Equals(this.SerialNo, other.SerialNo, StringComparison.OrdinalIgnoreCase);
    }
}
