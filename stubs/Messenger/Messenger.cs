// Stand-in for the desktop messenger, which can't be had here: the members of its add-in API that
// MsnBrimelin calls, and a console host doing the messenger's part (see README).
using System;
using System.Reflection;

namespace Microsoft.Messenger
{
    public interface IMessengerAddIn
    {
        void Initialize(MessengerClient messengerClient);
    }

    public class AddInProperties
    {
        internal Action<string> StatusChanged = s => { };
        private string status;

        public string Creator { get; set; }
        public string Description { get; set; }
        public string FriendlyName { get; set; }
        public Uri Url { get; set; }

        public string PersonalStatusMessage
        {
            get { return status; }
            set { StatusChanged(status = value); }
        }
    }

    public class MessengerClient
    {
        public AddInProperties AddInProperties { get; } = new AddInProperties();
        public object LocalUser { get; set; } // null once the user has signed out
        public event EventHandler ShowOptionsDialog = delegate { };
        public event EventHandler Shutdown = delegate { };

        public void RaiseShowOptionsDialog() => ShowOptionsDialog(this, EventArgs.Empty);
        public void RaiseShutdown() => Shutdown(this, EventArgs.Empty);
    }

    static class Host
    {
        [STAThread]
        static void Main(string[] args)
        {
            MessengerClient client = new MessengerClient { LocalUser = Environment.UserName };
            client.AddInProperties.StatusChanged = s => Console.WriteLine("Status: " + s);
            ((IMessengerAddIn)Assembly.LoadFrom(args[0]).CreateInstance("MsnBrimelin.AddIn")).Initialize(client);
            for (string line; (line = Console.ReadLine()) != null && line != "shutdown";)
            {
                if (line == "options")
                    client.RaiseShowOptionsDialog();
                else if (line == "signout")
                    client.LocalUser = null;
            }
            client.RaiseShutdown();
        }
    }
}
