// Stand-in fax server: its data, held in memory and seeded from data.json (embedded in this
// assembly). Callers lock the store while they read or change it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LANDETRO.FaxMaker.DataContract;
using LANDETRO.FaxMaker.FMDataContract;
using LANDETRO.FaxMaker.Settings;
using Newtonsoft.Json;

namespace FaxServer
{
    public class Store
    {
        public static readonly Store Current = Load();

        public List<User> Users { get; set; }

        /// <summary>
        /// The faxes and SMS the server has handled, which its reports are built from.
        /// </summary>
        public List<ArchiveRecord> Records { get; set; }

        /// <summary>
        /// The shared address book, the same for every user.
        /// </summary>
        public List<SharedContact> SharedContacts { get; } = new List<SharedContact>();

        /// <summary>
        /// The outgoing fax queue: the faxes users sent, oldest first.
        /// </summary>
        public List<QueuedFax> Queue { get; } = new List<QueuedFax>();

        /// <summary>
        /// The SMS messages users sent, oldest first.
        /// </summary>
        public List<SentSms> SmsLog { get; } = new List<SentSms>();

        /// <summary>
        /// The product-updates options and the updates available to install.
        /// </summary>
        public UpdatesConfiguration UpdatesConfiguration { get; set; }

        /// <summary>
        /// Where the stand-in delivers the mails it sends, one file a mail.
        /// </summary>
        public static string Outbox
        {
            get { return Path.Combine(Path.GetTempPath(), "FaxServer", "outbox"); }
        }

        /// <summary>
        /// The user whose name or e-mail is the login, whatever the case; null if none.
        /// </summary>
        public User FindUser(string login)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Name, login, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.Email, login, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The user with this id; null if none.
        /// </summary>
        public User FindUserById(string userId)
        {
            return Users.Find(u => u.Id == userId);
        }

        /// <summary>
        /// The user whose name or e-mail is the login and whose password this is; null if none.
        /// </summary>
        public User FindUser(string login, string password)
        {
            User user = FindUser(login);
            return user != null && user.Password == password ? user : null;
        }

        /// <summary>
        /// The fax lines, with what each is doing.
        /// </summary>
        public List<FaxLine> Lines { get; set; }

        public List<SmsDevice> SmsDevices { get; set; }

        /// <summary>
        /// The server's event log, oldest first: the server writes an entry for each thing it does.
        /// </summary>
        public List<EventLogEntry> EventLog { get; } = new List<EventLogEntry>();

        /// <summary>
        /// Identifies the lines, queue and devices as they are now: the index of the last event,
        /// as each change writes one.
        /// </summary>
        public string SyncIdentifier
        {
            get { return EventLog.Count.ToString(); }
        }

        public void WriteEvent(string format, params object[] args)
        {
            EventLog.Add(new EventLogEntry { Index = EventLog.Count + 1, Source = "LANDETRO.FaxMaker", Time = DateTime.Now, Message = string.Format(format, args) });
        }

        public static void SendMail(string to, string subject, string body)
        {
            WriteMail(string.Format("To: {0}\nSubject: {1}\n\n{2}\n", to, subject, body), ".txt");
        }

        /// <summary>
        /// Delivers a mail, as it is written, to a new file of the outbox.
        /// </summary>
        public static void WriteMail(string mail, string extension)
        {
            Directory.CreateDirectory(Outbox);
            File.WriteAllText(Path.Combine(Outbox, string.Format("{0:yyyyMMddHHmmssfff}-{1}{2}", DateTime.Now, Guid.NewGuid().ToString("N"), extension)), mail);
        }

        private static Store Load()
        {
            using (Stream stream = typeof(Store).Assembly.GetManifestResourceStream("FaxServer.data.json"))
            using (var reader = new StreamReader(stream))
            {
                Store store = JsonConvert.DeserializeObject<Store>(reader.ReadToEnd());
                store.WriteEvent("The fax service started.");
                return store;
            }
        }
    }
}
