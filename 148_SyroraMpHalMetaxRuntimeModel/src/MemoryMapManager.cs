using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel;

/// <summary>
/// Memory definition resources for instance creation.
/// </summary>
public class MemoryMapManager : IMemoryMapManager
{
    private readonly MemoryMapDefinitionContainer definitionContainer;
    private readonly uint fingerprint;

    /// <summary>
    /// Creates a new instance of <see cref="MemoryMapManager"/>.
    /// </summary>
    /// <param name="memoryMap">The XML <see cref="XDocument"/> which specifies one or multiple memory map definitions.</param>
    public MemoryMapManager(XDocument memoryMap)
    {
        // Load errors are not caught and fail construction, while any fingerprint error only
        // yields 0.
        definitionContainer = MemoryMapDefinitionLoader.Load(memoryMap);
        try
        {
            fingerprint = CreateFingerprint(memoryMap);
        }
        catch
        {
            fingerprint = 0u;
        }
    }

    /// <summary>
    /// Creates a new memory map container instance.
    /// </summary>
    /// <returns>An <see cref="IMemoryMapContainer"/> instance.</returns>
    public IMemoryMapContainer CreateMemoryMapContainer()
    {
        return new MemoryMapContainer(definitionContainer, fingerprint);
    }

    /// <summary>
    /// Create a stable fingerprint by serializing the memory map to get a consistent format,
    /// reducing the serialization, then computing a hash from the serialized bytes.
    /// </summary>
    /// <param name="memoryMap">XML document of the memory map</param>
    /// <returns>Fingerprint for the memory map</returns>
    private static uint CreateFingerprint(XDocument memoryMap)
    {
        // Only the first 5120 serialized bytes are hashed, so maps that differ after that point
        // share a fingerprint.
        const int fingerprintDataCapacity = 5 * 1024 /* max bytes */;
        var data = new byte[fingerprintDataCapacity];
        using (MemoryStream stream = new())
        {
            // Serialize with some consistent settings to get some consistent serialized output.
            XmlWriterSettings writerSettings = new()
            {
                Encoding = System.Text.Encoding.UTF8,
                OmitXmlDeclaration = true,
                Indent = false,
                ConformanceLevel = ConformanceLevel.Fragment,
            };
            using (var writer = XmlWriter.Create(stream, writerSettings))
            using (var reader = memoryMap.CreateReader())
            {
                // We only care about the content...
                reader.MoveToContent();
                // The size check runs after each top-level node is written, so the stream can
                // exceed the cap; the read below keeps only the cap.
                while (reader.ReadState != ReadState.EndOfFile)
                {
                    // XmlReader and XmlWriter are "normalizing" the serialized output, removing non
                    // essential data as insignificant whitespace, comments, processing instructions,
                    // attribute orders etc.
                    // Alternative would be to use XNode.ReplaceNodes(writer), but succumb to
                    // strange behavior of also lost some data like empty strings "" attributes etc...
                    writer.WriteNode(reader, true);
                    // Flush makes stream.Length count everything written so far before the cap
                    // check.
                    writer.Flush();

                    // For performance and consistency, restrict the byte count to the first (max)
                    // fingerprintDataCapacity bytes having enough data for the memory map to be unique
                    if (stream.Length >= fingerprintDataCapacity)
                    {
                        break;
                    }
                }

                stream.Position = 0;
                var count = stream.Read(data, 0, data.Length);
                // Shorter output is trimmed so trailing zero bytes are not hashed.
                if (count < data.Length)
                {
                    Array.Resize(ref data, count);
                }
            }
        }

        var hash = SHA256.HashData(data);

        // Reversing on little-endian hosts makes the result the same on any byte order.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(hash);
        }

        // The first four bytes after reversal are the hash's last four bytes, read as a uint.
        var bytes = hash.Take(sizeof(uint)).ToArray();
        var id = BitConverter.ToUInt32(bytes);
        return id;
    }
}
