// Plain stand-in for the phone's mail composer (no phone here): MAUI Essentials' Email gets an outbox that keeps
// every composed message, with copies of its attachments, under a directory.
using System.Reflection;
using Microsoft.Maui.ApplicationModel.Communication;

namespace PhoneMailStandIn
{
    public sealed class PhoneMail : IEmail
    {
        private readonly string _outboxDirectory;
        private readonly List<EmailMessage> _outbox = new();

        private PhoneMail(string outboxDirectory)
        {
            _outboxDirectory = outboxDirectory;
            Directory.CreateDirectory(outboxDirectory);
        }

        /// <summary>Puts a mail composer keeping its messages under <paramref name="outboxDirectory"/> behind Email.</summary>
        public static PhoneMail Install(string outboxDirectory)
        {
            var mail = new PhoneMail(outboxDirectory);
            typeof(Email).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
                         .Invoke(null, new object[] { mail });
            return mail;
        }

        public IReadOnlyList<EmailMessage> Outbox
        {
            get { lock (_outbox) return _outbox.ToList(); }
        }

        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage? message)
        {
            if (message is null)
                throw new ArgumentNullException(nameof(message));
            foreach (var attachment in message.Attachments ?? new List<EmailAttachment>())
            {
                // The composer reads the attachment when it opens, as the phone's mail app does.
                File.Copy(attachment.FullPath, Path.Combine(_outboxDirectory, Path.GetFileName(attachment.FullPath)), true);
            }

            lock (_outbox) _outbox.Add(message);
            return Task.CompletedTask;
        }
    }
}
