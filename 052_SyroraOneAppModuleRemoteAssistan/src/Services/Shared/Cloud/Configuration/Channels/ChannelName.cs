namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels
{
    /// <summary>
    /// Represents the identification of a subchannel.
    /// </summary>
    internal abstract class ChannelName
    {
        /// <summary>
        /// Gets the logical name of the channel.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelName"/> class.
        /// </summary>
        /// <param name="name">The name of the sub channel.</param>
        protected ChannelName(string name)
        {
            // The name is stored as given, without checks, so a null or empty name passes through
            // unchanged.
            this.Name = name;
        }

        /// <summary>
        /// Implicitly converts a <see cref="ChannelName"/> to a <see langword="string"/>.
        /// </summary>
        /// <param name="name">The channel name to convert.</param>
        public static implicit operator string(ChannelName name)
        {
            // Converting a null ChannelName throws a NullReferenceException. Because ToString is
            // virtual, a subclass that overrides it changes what this conversion yields.
            return name.ToString();
        }

        /// <summary>
        /// Returns the name of the channel as a <see langword="string"/>.
        /// </summary>
        /// <returns>The name of the channel.</returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
