using Microsoft.Messenger;
using System;

namespace MsnBrimelin
{
    using System.Timers;

    public class AddIn : IDisposable, IMessengerAddIn
    {
        private MessengerClient messengerClient;
        private BrimelinClient brimelinClient;
        private Timer timer;
        private string previousQuote;
        void IMessengerAddIn.Initialize(MessengerClient messengerClient)
        {
            // An empty user name marks a first run, so the options dialog is shown before any
            // quote is fetched.
            if (Properties.Settings.Default.UserName.Length == 0)
                new OptionsDialog().ShowDialog();

            // Reload picks up the values the dialog saved, so the refresh interval and user name
            // used below are current.
            Properties.Settings.Default.Reload();

            // Specify our add-in's property values. These property values
            // are used to populate the fields in the add-ins catalog in 
            // the Add-In Manager dialog box.
            this.messengerClient = messengerClient;
            messengerClient.AddInProperties.Creator = "Sam Rivera";

            messengerClient.AddInProperties.Description = "Msn Brimelin.com Addin";

            messengerClient.AddInProperties.FriendlyName = "Msn Brimelin.com Addin";
            messengerClient.AddInProperties.Url = new Uri("http://www.sample-vendor.example");


            messengerClient.ShowOptionsDialog += (e, m) =>
            {
                new OptionsDialog().ShowDialog();

                // Only the user name is copied here; LoadQuote builds a new client from settings
                // on every call anyway.
                brimelinClient.UserName = Properties.Settings.Default.UserName;

                // A zero or negative interval is skipped here, and no timer is created if none
                // existed at start-up.
                if (timer != null && Properties.Settings.Default.RefreshInterval > 0)
                    timer.Interval = Properties.Settings.Default.RefreshInterval * 1000;

            };

            messengerClient.Shutdown += (e, m) =>
            {
                this.Dispose();
            };

            // The first quote is set at once rather than waiting for the first timer tick.
            LoadQuote();

            if (Properties.Settings.Default.RefreshInterval > 0)
            {
                // RefreshInterval is in seconds; 60 gives a 60000 ms timer interval.
                this.timer = new Timer(Properties.Settings.Default.RefreshInterval * 1000);

                this.timer.Elapsed += (e, m) =>
                {
                    // A null LocalUser stops the timer, but LoadQuote still runs once for this
                    // tick.
                    if (messengerClient.LocalUser == null)
                        Dispose();//then messengerClient is shutting down.

                    LoadQuote();
                };
                this.timer.Start();
            }
        }

        private void LoadQuote()
        {


            this.brimelinClient = new BrimelinClient()
            {
                UserName=Properties.Settings.Default.UserName,
                RandomQuoteUrl = Properties.Settings.Default.RandomQuoteUrl,
                MyBrimelinQuoteUrl=Properties.Settings.Default.MyBrimelinQuoteUrl
            };
            
            // A set user name selects that user's chosen quote; otherwise a random quote is
            // fetched.
            if(brimelinClient.UserName.Length > 0)
                previousQuote = brimelinClient.GetUserQuote();
            else
                previousQuote = brimelinClient.GetRandomQuote();

            messengerClient.AddInProperties.PersonalStatusMessage = previousQuote;
        }

        

        //IDisposable membrs
        public void Dispose()
        {
            // The null check lets Dispose run more than once, from both Shutdown and the timer.
            lock (this)
            if (timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
        }

    }
}
