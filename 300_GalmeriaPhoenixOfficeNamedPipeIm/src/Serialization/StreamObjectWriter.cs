/*
 * Writes objects to a stream as length-prefixed JSON messages. Each call serializes into a
 * reusable memory buffer, writes the buffer's byte length as a 4-byte int, then copies the buffer
 * after it and flushes.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Serialization;

public sealed class StreamObjectWriter : IDisposable
{
	private readonly Stream stream;
	private readonly MemoryStream tempStream;
	private readonly JsonTextWriter jsonWriter;
	private readonly NewtonsoftJsonSerializer serializer;
	private readonly StreamWriter streamWriter;
	private readonly object lockObj = new();

	public StreamObjectWriter(Stream stream)
	{
		this.stream = stream;
		this.tempStream = new MemoryStream();
		this.streamWriter = new StreamWriter(tempStream, Encoding.UTF8);

		this.jsonWriter = new JsonTextWriter(streamWriter)
		{
			CloseOutput = false,
		};

		this.serializer = new NewtonsoftJsonSerializer();
	}

	public void SerializeToStream<T>(T instance)
	{
		// The lock keeps one message's prefix and body together when several threads write, and
		// guards the shared buffer.
		lock (lockObj)
		{
			// Reset the temp stream
			tempStream.Position = 0;
			// Without truncation, a shorter message would leave bytes of the previous one in the
			// buffer and in the length prefix.
			tempStream.SetLength(0);

			// Serialize to temp stream
			serializer.SerializeToStream(instance, jsonWriter);
			// Pushes buffered text through the StreamWriter into tempStream, so its Length is the
			// whole message.
			jsonWriter.Flush();

			// Write length prefix first
			byte[] lengthBytes = BitConverter.GetBytes((int)tempStream.Length);
			stream.Write(lengthBytes, 0, lengthBytes.Length);

			// Write the JSON data
			tempStream.Position = 0;
			tempStream.CopyTo(stream);
			stream.Flush();
		}
	}

	public void Dispose()
	{
		try
		{
			// Disposing the StreamWriter closes the memory buffer; the caller's stream is not
			// disposed here.
			streamWriter.Dispose();
		}
		catch (IOException)
		{
			// pipe is closed
		}

		((IDisposable)jsonWriter).Dispose();
	}
}
