/*
 * Feeds hand-built Nautilus2 frames into Nautilus2DatagramTranslator and checks its text output
 * against a small protocol file. That file defines one command, Info.Version, carrying a uint8
 * task and a uint16 build. The tests assemble each frame from a three-byte lead-in, the header,
 * the payload and a CRC-8 from the local Crc8 helper.
 */
using System.IO;
using System.Linq;
using CosmosTranslators;

namespace Cosmos.Tests
{
    public class TranslatorTests
    {
        /// <summary>
        /// Module opcode 00 and command opcode 03 match the first two payload bytes in both tests;
        /// task and build decode in that order.
        /// </summary>
        private const string ProtocolXml = @"<protocol version=""1"">
  <typedef>
    <type id=""uint8_t"" width=""8"" sign=""unsigned"" view=""decimal"" />
    <type id=""uint16_t"" width=""16"" sign=""unsigned"" view=""decimal"" />
  </typedef>
  <module id=""Info"" opcode=""00"">
    <command id=""Version"" opcode=""03"">
      <receive>
        <arg id=""task"" type=""uint8_t"" />
        <arg id=""build"" type=""uint16_t"" />
      </receive>
    </command>
  </module>
</protocol>";

        /// <summary>
        /// Bitwise CRC-8 with polynomial 0x07, most significant bit first. The caller passes the
        /// start value, so calls chain. Example: Crc8(0x00, 0x01) stays 0 for seven bits, then the
        /// set bit reaches the top and gives 0x07.
        /// </summary>
        private static byte Crc8(byte crc, params byte[] data)
        {
            foreach (byte d in data)
            {
                byte b = d;
                for (int i = 0; i < 8; i++)
                {
                    byte mix = (byte)(crc ^ b);
                    b <<= 1;
                    crc <<= 1;
                    if ((mix & 0x80) != 0)
                        crc ^= 0x07;
                }
            }
            return crc;
        }

        [Fact]
        public void DecodesNautilus2ResponseToText()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, ProtocolXml);
            var protocol = NautilusProtocol.Load(file);
            File.Delete(file);

            // header: size (LE, counts the six header bytes after it and the payload), info 1 = response,
            // id 5, source 1, destination 2, one segment, segment 0; payload: module 0, opcode 3, task 2, build 0x0102
            byte[] header = { 11, 0, 1, 5, 1, 2, 1, 0 };
            byte[] payload = { 0x00, 0x03, 2, 0x02, 0x01 };
            // Chaining header then payload from 0xFF gives the CRC over both in order; the 0x55
            // 0xBE 0xEF lead-in is left out of it. The size byte 11 is the six header bytes after
            // it plus five payload bytes.
            byte crc = Crc8(Crc8(0xFF, header), payload);
            byte[] frame = new byte[] { 0x55, 0xBE, 0xEF }.Concat(header).Concat(payload).Concat(new[] { crc }).ToArray();

            var translator = new Nautilus2DatagramTranslator(new PassThroughDeframer(), protocol);
            // Reset clears only received state; the datagram still decodes against the protocol.
            translator.Reset();
            // Split in two chunks, as traffic arrives.
            translator.Receive(frame.Take(6).ToArray());
            // The first chunk holds only the lead-in and three header bytes, so the translator
            // must keep the partial frame until the rest arrives.
            translator.Receive(frame.Skip(6).ToArray());
            string text = translator.Translate();

            Assert.Contains("Info.Version", text);
            Assert.Contains("task = 2", text);
            Assert.Contains("build = 258", text);
        }

        [Fact]
        public void JoinsSegmentedNautilus2ResponseIntoOneDatagram()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, ProtocolXml);
            var protocol = NautilusProtocol.Load(file);
            File.Delete(file);

            // The response of the first test in two segments of id 5: module, opcode and task in
            // segment 0, the build in segment 1.
            byte[] Frame(byte segNo, byte[] payload)
            {
                // The size is 6 plus the payload length (9 and 8 here). Segment count 2 and the
                // shared id 5 tie both frames to one datagram, and each frame carries its own CRC.
                byte[] header = { (byte)(6 + payload.Length), 0, 1, 5, 1, 2, 2, segNo };
                byte crc = Crc8(Crc8(0xFF, header), payload);
                return new byte[] { 0x55, 0xBE, 0xEF }.Concat(header).Concat(payload).Concat(new[] { crc }).ToArray();
            }

            // No deframer is given here, and both frames, sent in one Receive call, still decode
            // as one datagram.
            var translator = new Nautilus2DatagramTranslator(null, protocol);
            translator.Receive(Frame(0, new byte[] { 0x00, 0x03, 2 }).Concat(Frame(1, new byte[] { 0x02, 0x01 })).ToArray());
            string text = translator.Translate();

            Assert.Contains("(005)", text);
            Assert.Contains("task = 2", text);
            Assert.Contains("build = 258", text);
        }

        private class PassThroughDeframer : IDeframer
        {
            public byte[] Deframe(byte[] Data) => Data;
            public void Reset() { }
        }
    }
}
