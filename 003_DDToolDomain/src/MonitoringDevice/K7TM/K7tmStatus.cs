namespace DDTool.Domain.MonitoringDevice.K7TM
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents the K7TM status type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(K7tmStatus))]
    public class K7tmStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="K7tmStatus" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="name">The name.</param>
        /// <param name="channelIndex">The channel index.</param>
        public K7tmStatus(string key, string name, int channelIndex = 0)
        {
            Key = key;
            Name = name;
            ChannelIndex = channelIndex;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public string Key { get; }

        /// <summary>
        /// Gets or sets the index of the channel index.
        /// </summary>
        /// <value>
        /// The index of the channel.
        /// </value>
        public int ChannelIndex { get; set; }
    }
}
