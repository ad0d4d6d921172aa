/*
 * Builds the fitting messages used here: version and status commands and notifications, the
 * authentication challenge exchange, core dump requests and error notifications. Each method sets
 * the message type, the group and a fixed opcode, then fills Data. Multi-byte numbers in Data are
 * written most significant byte first. Authentication messages start their data with the key
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
    public static class FittingMessageFactory
    {
        public static FittingMessage CreateGetStatusCommand(bool notifyOnStatusChange)
        {
            // Data is a single byte, 1 when status changes should be notified and 0 otherwise.
            return new FittingMessage()
            {
                MessageType = MessageType.Command,
                Group = Group.VersionAndStatusInformation,
                OpCode = 1,
                Data = new[] { (byte)(notifyOnStatusChange ? 1 : 0) }
            };
        }

        public static FittingMessage CreateGetVersionCommand()
        {
            // An empty Data array makes ToRaw emit only the two header bytes.
            return new FittingMessage()
            {
                MessageType = MessageType.Command,
                Group = Group.VersionAndStatusInformation,
                OpCode = 0,
                Data = new byte[0]
            };
        }

        public static FittingMessage CreateClientChallengeRequest(byte keyIndex, byte[] challenge)
        {
            return new FittingMessage()
            {
                MessageType = MessageType.Request,
                Group = Group.Authentication,
                OpCode = 0,
                Data = new[] { keyIndex }.Concat(challenge).ToArray()
            };
        }

        public static FittingMessage CreateServerChallengeConfirmation(byte keyIndex, byte[] result)
        {
            // Uses the same group and layout as the client challenge request, but with opcode 1
            // and the Confirmation type.
            return new FittingMessage()
            {
                MessageType = MessageType.Confirmation,
                Group = Group.Authentication,
                OpCode = 1,
                Data = new[] { keyIndex }.Concat(result).ToArray()
            };
        }

        public static FittingMessage CreateCoreDumpInfoCommand()
        {
            // Data is empty; this request carries only its header.
            return new FittingMessage()
            {
                MessageType = MessageType.Request,
                Group = Group.CoreDump,
                OpCode = 0,
                Data = new byte[0]
            };
        }

        public static FittingMessage CreateCoreDumpDataCommand(int coreDumpId)
        {
            List<byte> data = new List<byte>();
            // BitConverter returns the bytes in machine order, and Reverse flips them. On a
            // little-endian machine, id 1 becomes 00 00 00 01.
            data.AddRange(BitConverter.GetBytes(coreDumpId).Reverse());
            // After the id come one 0xFF byte, two 0xFF bytes and two zero bytes, for 9 data bytes
            // in total.
            data.Add(0xFF);
            data.AddRange(new[] { (byte)0xFF, (byte)0xff });
            data.AddRange(new[] { (byte)0x00, (byte)00 });

            return new FittingMessage()
            {
                MessageType = MessageType.Command,
                Group = Group.CoreDump,
                OpCode = 2,
                Data = data.ToArray()
            };
        }

        public static FittingMessage CreateGetVersionNotification(byte[] version)
        {
            // The version bytes become Data as given, without being copied or checked.
            return new FittingMessage()
            {
                MessageType = MessageType.Notification,
                Group = Group.VersionAndStatusInformation,
                OpCode = 0,
                Data = version
            };
        }

        public static FittingMessage CreateGetStatusNotification(ushort fwStatus, ushort eSwStatus, FittingMode thisClient, FittingMode otherClients)
        {
            return new FittingMessage()
            {
                MessageType = MessageType.Notification,
                Group = Group.VersionAndStatusInformation,
                OpCode = 1,
                Data = new byte[]
                {
                    (byte)(fwStatus >> 8),
                    (byte)(fwStatus),
                    (byte)(eSwStatus >> 8),
                    (byte)(eSwStatus),
                    (byte)thisClient,
                    (byte)otherClients
                }
            };
        }

        public static FittingMessage CreateClientChallengeResponse(byte keyIndex, byte[] hash)
        {
            // Answers a client challenge: the key index is followed by the hash bytes.
            return new FittingMessage()
            {
                MessageType = MessageType.Response,
                Group = Group.Authentication,
                OpCode = 0,
                Data = new[] { keyIndex }.Concat(hash).ToArray()
            };
        }

        public static FittingMessage CreateServerChallengeIndication(byte keyIndex, byte[] result)
        {
            // Sent as an Indication with opcode 1; the key index comes first, then the result
            // bytes.
            return new FittingMessage()
            {
                MessageType = MessageType.Indication,
                Group = Group.Authentication,
                OpCode = 1,
                Data = new[] { keyIndex }.Concat(result).ToArray()
            };
        }

        public static FittingMessage CreateServerChallengeErrorNotification(byte keyIndex)
        {
            // An ErrorsAndWarnings notification with opcode 1, whose data is only the key index.
            return new FittingMessage()
            {
                MessageType = MessageType.Notification,
                Group = Group.ErrorsAndWarnings,
                OpCode = 1,
                Data = new[] { keyIndex }
            };
        }

        /// <summary>
        /// ErrorsAndWarnings notification, OpCode 0, Error code specified
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public static FittingMessage CreateFittingServiceErrorNotification(FittingServiceError error)
        {
            // The enum value is cast to byte and passed to the byte overload, so both overloads
            // produce the same message.
            return CreateFittingServiceErrorNotification((byte)error);
        }

        /// <summary>
        /// ErrorsAndWarnings notification, OpCode 0, Error code specified
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static FittingMessage CreateFittingServiceErrorNotification(byte errorCode)
        {
            return new FittingMessage()
            {
                MessageType = MessageType.Notification,
                Group = Group.ErrorsAndWarnings,
                OpCode = 0,
                Data = new[] { errorCode }
            };
        }

        /// <summary>
        /// ErrorsAndWarnings notification, OpCode 0, Error code specified
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public static FittingMessage CreateFittingServiceErrorNotification(FittingServiceError error, MessageType messageType, Group group, byte opcode)
        {
            // Casts the error to byte and passes the offending message's type, group and opcode on
            // unchanged.
            return CreateFittingServiceErrorNotification((byte)error, messageType, group, opcode);
        }

        /// <summary>
        /// ErrorsAndWarnings notification, OpCode 0, Error code specified
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static FittingMessage CreateFittingServiceErrorNotification(byte errorCode, MessageType messageType, Group group, byte opcode)
        {
            // Data has 3 bytes: the error code, the offending message's header byte packed the
            // same way as in ToRaw, and its opcode. For example, type 1 and group 2 give 0x22.
            return new FittingMessage()
            {
                MessageType = MessageType.Notification,
                Group = Group.ErrorsAndWarnings,
                OpCode = 0,
                Data = new[] { errorCode, (byte)(((byte)messageType << 5) | (byte)group), opcode }
            };
        }
    }
}
