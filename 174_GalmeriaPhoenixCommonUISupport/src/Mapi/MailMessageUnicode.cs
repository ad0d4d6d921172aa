/*
 * Collects recipients and attachments, then hands them to Simple MAPI's Unicode send call, which
 * opens the mail program's compose window. Each send marshals the lists into native arrays, calls
 * MAPISendMailW, and frees every array in a finally block. The managed lists stay intact, so
 * SendMailPopup can run again with the same recipients and attachments.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galmeria.Phoenix.CommonUI.Support.Mapi
{
    /// <summary>
    /// A mail message handed to the default mail program through Simple MAPI's Unicode call (MAPISendMailW),
    /// which shows it in the program's own window for the user to send.
    /// </summary>
    public class MailMessageUnicode
    {
        /// <summary>
        /// These flags are ORed for the send to allow a logon prompt and show the compose dialog;
        /// MapiTo marks a primary recipient.
        /// </summary>
        private const uint MapiLogOnUI = 0x00000001;
        private const uint MapiDialog = 0x00000008;
        private const uint MapiTo = 1;

        private readonly List<MapiRecipDescW> recipients = new List<MapiRecipDescW>();
        private readonly List<MapiFileDescW> attachments = new List<MapiFileDescW>();

        public void AddRecipientTo(string emailAddress)
        {
            // Name shows the bare address, while Address carries it with its SMTP: address type.
            recipients.Add(new MapiRecipDescW { RecipClass = MapiTo, Name = emailAddress, Address = "SMTP:" + emailAddress });
        }

        public void AddAttachment(string filePath, string fileName)
        {
            // Simple MAPI reads uint.MaxValue as -1, which places the attachment nowhere in the
            // note text.
            attachments.Add(new MapiFileDescW { Position = uint.MaxValue, PathName = filePath, FileName = fileName });
        }

        /// <summary>
        /// Opens the mail program's window with the message. A cancel by the user is no error; any other
        /// failure is thrown as a MapiException with the MAPI error code.
        /// </summary>
        public void SendMailPopup(string subject, string body)
        {
            var message = new MapiMessageW { Subject = subject, NoteText = body };
            // Collects one free action per native array, so arrays built before a failure are
            // freed too.
            var allocated = new List<Action>();

            try
            {
                message.Recips = ToArray(recipients, allocated);
                // Each count comes from the list just marshaled, so count and array length match.
                // An empty list gives a zero pointer and count 0.
                message.RecipCount = (uint)recipients.Count;
                message.Files = ToArray(attachments, allocated);
                message.FileCount = (uint)attachments.Count;

                int errorCode = MAPISendMailW(IntPtr.Zero, IntPtr.Zero, message, MapiLogOnUI | MapiDialog, 0);

                // A cancel by the user counts as success, so no exception reaches the caller.
                if (errorCode != (int)MapiErrorCode.SuccessSuccess && errorCode != (int)MapiErrorCode.MapiEUserAbort)
                {
                    throw new MapiException(errorCode);
                }
            }
            finally
            {
                allocated.ForEach(free => free());
            }
        }

        /// <summary>
        /// Lays the items out back to back in one HGlobal block: with a 40-byte element, item 1
        /// starts at array + 40. StructureToPtr does not free old contents, because the fresh block
        /// holds only garbage.
        /// </summary>
        private static IntPtr ToArray<T>(List<T> items, List<Action> allocated)
        {
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }

            int size = Marshal.SizeOf<T>();
            IntPtr array = Marshal.AllocHGlobal(size * items.Count);

            for (int i = 0; i < items.Count; i++)
            {
                Marshal.StructureToPtr(items[i], array + (i * size), false);
            }

            // The strings copied into the array are freed with it.
            allocated.Add(() =>
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // DestroyStructure frees the string copies that StructureToPtr made for each
                    // element before the block itself is freed.
                    Marshal.DestroyStructure<T>(array + (i * size));
                }

                Marshal.FreeHGlobal(array);
            });

            return array;
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int MAPISendMailW(IntPtr session, IntPtr uiParam, MapiMessageW message, uint flags, uint reserved);

        /// <summary>
        /// The layout is sequential, so field order and types set the native offsets MAPI reads;
        /// reordering the fields breaks them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class MapiMessageW
        {
            public uint Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationId;
            public uint Flags;
            public IntPtr Originator;
            public uint RecipCount;
            public IntPtr Recips;
            public uint FileCount;
            public IntPtr Files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MapiRecipDescW
        {
            public uint Reserved;
            public uint RecipClass;
            public string Name;
            public string Address;
            public uint EntryIdSize;
            public IntPtr EntryId;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MapiFileDescW
        {
            public uint Reserved;
            public uint Flags;
            public uint Position;
            public string PathName;
            public string FileName;
            public IntPtr FileType;
        }
    }
}
