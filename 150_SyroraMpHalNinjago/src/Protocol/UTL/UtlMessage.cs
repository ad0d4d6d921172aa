namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;

    /// <summary>
    /// Represents UTL message
    /// </summary>
    public class UtlMessage : IEquatable<UtlMessage>
    {
        /// <summary>
        /// Gets or sets Service Handle
        /// </summary>
        public int ServiceHandle { get; set; }

        /// <summary>
        /// Gets or sets identifier
        /// </summary>
        public int Identifier { get; set; }

        /// <summary>
        /// Gets or sets error code that might be present in the message
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Gets or sets content of the message
        /// </summary>
        public byte[] Content { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Gets or sets a value indicating whether the message has been sent.
        /// </summary>
        public bool IsSent { get; set; }

        /// <summary>
        /// Gets or sets the error id.
        /// </summary>
        public ErrorId? ErrorId { get; set; }

        /// <summary>
        /// Returns string representation of the UTL message object.
        /// </summary>
        /// <returns>String representation of the UTL message object.</returns>
        public override string ToString()
        {
            // ErrorId is shown only when set.
            if (this.ErrorId != null)
            {
                return
                    $"ServiceHandle: {this.ServiceHandle}, Identifier: {this.Identifier}, Code: {this.Code}, Content size: {this.Content.Length}, ErrorId: {this.ErrorId}.";
            }

            return
                $"ServiceHandle: {this.ServiceHandle}, Identifier: {this.Identifier}, Code: {this.Code}, Content size: {this.Content.Length}.";
        }

        /// <inheritdoc />
        public bool Equals(UtlMessage other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Content uses object.Equals, which for arrays compares references, so equal bytes in
            // separate arrays make the messages unequal. IsSent is also compared, so marking a
            // message sent changes its equality. Equal messages always share Identifier, which is
            // the hash code.
            return this.ServiceHandle == other.ServiceHandle && this.Identifier == other.Identifier
                                                             && this.Code == other.Code
                                                             && this.IsSent == other.IsSent
                                                             && this.ErrorId == other.ErrorId
                                                             && Equals(this.Content, other.Content);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Types must match exactly, so a derived instance never equals a base one.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((UtlMessage)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode() => this.Identifier;
    }
}
