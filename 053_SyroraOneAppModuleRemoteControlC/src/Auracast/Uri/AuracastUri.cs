/*
 * Builds an Auracast source from values parsed out of a URI, through a fluent builder. Each With
 * method stores one field and returns the builder. WithSubgroupMetadata hands raw text to the
 * injected parser and keeps each subgroup it returns. WithSelectedSubgroup picks from that list,
 * so it must run after all subgroups are added. Build passes the collected fields to
 * UriAuracastSource, a sealed record that only forwards them to AuracastSource.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri
{
    public sealed record UriAuracastSource : AuracastSource
    {
        public UriAuracastSource(string Name, byte? AddressType, byte[] Address, string BroadcastCode, byte[] BroadcastId, byte? AdvertiserSid, bool Encrypted, List<AuracastSubgroup> Subgroups, AuracastSubgroup? SelectedSubgroup = null)
            : base(Name, AddressType, Address, BroadcastCode, BroadcastId, AdvertiserSid, Encrypted, Subgroups, SelectedSubgroup)
        {
        }
    }

    public sealed class UriAuracastSourceBuilder
    {
        private IAuracastSourceParser parser;

        /// <summary>
        /// Without WithName, each builder's name is a fresh random GUID string.
        /// </summary>
        private string _name = Guid.NewGuid().ToString();
        private byte? _addressType;
        private byte[] _address;
        private byte[] _broadcastId;
        private string _broadcastCode;
        private byte? _advertiserSid;
        private bool _isEncrypted;
        private readonly List<AuracastSubgroup> _subgroups = [];
        private AuracastSubgroup? _selectedSubgroup;

        public UriAuracastSourceBuilder(IAuracastSourceParser parser)
        {
            this.parser = parser;
        }

        public UriAuracastSourceBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        public UriAuracastSourceBuilder WithAddressType(byte? addressType)
        {
            _addressType = addressType;
            return this;
        }

        public UriAuracastSourceBuilder WithAddress(byte[] address)
        {
            _address = address;
            return this;
        }

        public UriAuracastSourceBuilder WithBroadcastId(byte[] broadcastId)
        {
            _broadcastId = broadcastId;
            return this;
        }

        public UriAuracastSourceBuilder WithBroadcastCode(string broadcastCode)
        {
            _broadcastCode = broadcastCode;
            // A null, empty or whitespace-only code marks the source unencrypted; any other code
            // marks it encrypted.
            _isEncrypted = !string.IsNullOrWhiteSpace(broadcastCode);
            return this;
        }

        public UriAuracastSourceBuilder WithAdvertiserSid(byte? advertiserSid)
        {
            _advertiserSid = advertiserSid;
            return this;
        }

        public UriAuracastSourceBuilder WithSubgroupMetadata(string value)
        {
            // A null parse result is dropped, so the list holds only parsed subgroups, in call
            // order.
            var subgroup = parser.ParseSubgroupMetadata(value);
            if (subgroup != null)
            {
                _subgroups.Add(subgroup);
            }

            return this;
        }

        public UriAuracastSourceBuilder WithSelectedSubgroup(byte? subgroupBitfield)
        {
            // With no subgroups, the selection keeps its earlier value, which is null if it was
            // never set.
            if (_subgroups.Count == 0)
            {
                return this;
            }

            if (!subgroupBitfield.HasValue)
            {
                // With no bitfield, the subgroup with the smallest Index wins, and a null Index
                // sorts last as int.MaxValue.
                _selectedSubgroup = _subgroups.MinBy(s => s.Index ?? int.MaxValue);
            }
            else
            {
                byte mask = subgroupBitfield.Value;

                // Bit i stands for list position i, not the Index property, and the lowest
                // matching bit wins. For example, mask 6 (binary 110) selects position 1. When no
                // bit matches, including positions 8 and up that a byte cannot reach, the
                // selection is null.
                _selectedSubgroup = _subgroups.Select((s, i) => new { Subgroup = s, Index = i })
                    .FirstOrDefault(x => (mask & (1 << x.Index)) != 0)?.Subgroup;
            }

            return this;
        }

        public UriAuracastSource Build()
        {
            return new(_name, _addressType, _address, _broadcastCode, _broadcastId, _advertiserSid, _isEncrypted, _subgroups, _selectedSubgroup);
        }
    }
}
