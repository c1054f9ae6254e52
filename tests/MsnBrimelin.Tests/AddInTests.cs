using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Messenger;
using MsnBrimelin.Properties;
using Xunit;

namespace MsnBrimelin.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Static, because xUnit makes a new instance for each test while the one listener serves
        /// them all.
        /// </summary>
        private static int answers;
        private readonly AddIn addIn = new AddIn();
        private readonly MessengerClient client = new MessengerClient { LocalUser = "me" };

        // The quote service on this machine: /random counts its answers, /user/NAME answers NAME's
        // quote, but one link for "onelink" and 404 for "nobody".
        static AddInTests()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8766/");
            listener.Start();
            // IsBackground lets the process end even though this loop never does.
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    // The last path segment, so ".../user/sam" gives "sam" and ".../random" gives
                    // "random".
                    string name = c.Request.Url.Segments.Last();
                    // The third random answer, for example, is document.write("<p><a>Quote
                    // 3</a><a>Someone</a></p>"); and the tests expect the status "Quote 3 -
                    // Someone" from it.
                    string links = name == "random" ? "<a>Quote " + Interlocked.Increment(ref answers) + "</a><a>Someone</a>"
                        : name == "onelink" ? "<a>Lonely</a>" : "<a>" + name + "'s quote</a> by <a>" + name + "</a>";
                    byte[] body = Encoding.UTF8.GetBytes("document.write(\"<p>" + links + "</p>\");");
                    // The status code must be set before the body is written, because headers
                    // cannot be changed once they are sent.
                    c.Response.StatusCode = name == "nobody" ? 404 : 200;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            // The test host reads no .exe.config, so the addresses are set each time settings load.
            Settings.Default.SettingsLoaded += (e, m) =>
            {
                // The indexer is used because these properties have no setter.
                Settings.Default["RandomQuoteUrl"] = "http://127.0.0.1:8766/random";
                Settings.Default["MyBrimelinQuoteUrl"] = "http://127.0.0.1:8766/user/";
            };
        }

        // Answers the next OptionsDialog that opens on this thread.
        private static void AnswerDialog(string userName, int refreshInterval, bool ok)
        {
            // Assigned null first so the handler can refer to itself when it unsubscribes.
            EventHandler idle = null;
            idle = (e, m) =>
            {
                // Idle also fires before any dialog is open, so the handler keeps waiting until
                // one is.
                Form dialog = Application.OpenForms.OfType<OptionsDialog>().FirstOrDefault();
                if (dialog == null)
                    return;
                // Unsubscribed before clicking, so a later dialog is not answered by this call.
                Application.Idle -= idle;
                dialog.Controls.OfType<TextBox>().Single().Text = userName;
                dialog.Controls.OfType<NumericUpDown>().Single().Value = refreshInterval;
                ((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
            };
            Application.Idle += idle;
        }

        // An empty user name is a first run: the dialog that opens is answered with typedUserName.
        private string Start(string userName, int refreshInterval, string typedUserName = "")
        {
            Settings.Default.UserName = userName;
            Settings.Default.RefreshInterval = refreshInterval;
            Settings.Default.Save();
            // The answer is queued before Initialize, because the dialog opens within that call.
            if (userName.Length == 0)
                AnswerDialog(typedUserName, refreshInterval, true);
            ((IMessengerAddIn)addIn).Initialize(client);
            return client.AddInProperties.PersonalStatusMessage;
        }

        private object Field(string name)
        {
            // The fields are read by name, so renaming brimelinClient or timer in AddIn breaks
            // these tests.
            return typeof(AddIn).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addIn);
        }

        private static void AssertRefreshStops()
        {
            // The first wait lets a refresh already under way finish. After that, two intervals of
            // 1 second must pass with no new /random answer.
            Thread.Sleep(1500);
            int before = answers;
            Thread.Sleep(2000);
            Assert.Equal(before, answers);
        }

        [Fact]
        public void StartShowsTheUsersQuoteAndFillsTheCatalogue()
        {
            Assert.Equal("sam's quote - sam", Start("sam", 0));
            Assert.Equal("Msn Brimelin.com Addin", client.AddInProperties.FriendlyName);
        }

        [Fact]
        public void FirstRunOpensTheDialogAndTakesTheUserNameTypedThere()
        {
            Assert.Equal("alex's quote - alex", Start("", 0, "alex"));
        }

        [Theory]
        [InlineData("onelink", " - ")]
        [InlineData("nobody", "")]
        public void StatusForAnswersThatHoldNoQuote(string userName, string status)
        {
            Assert.Equal(status, Start(userName, 0));
        }

        [Fact]
        public void TimerRefreshesARandomQuoteUntilSignOut()
        {
            string first = Start("", 1);
            Assert.Matches("^Quote \\d+ - Someone$", first);
            // 2.5 seconds covers at least two 1-second ticks.
            Thread.Sleep(2500);
            Assert.NotEqual(first, client.AddInProperties.PersonalStatusMessage);
            client.LocalUser = null;
            AssertRefreshStops();
        }

        [Theory]
        [InlineData(true, "alex", 5000)]
        [InlineData(false, "sam", 60000)]
        public void OptionsEventTakesTheValuesSavedByOk(bool ok, string userName, double interval)
        {
            Start("sam", 60);
            AnswerDialog("alex", 5, ok);
            client.RaiseShowOptionsDialog();
            Assert.Equal(userName, ((BrimelinClient)Field("brimelinClient")).UserName);
            Assert.Equal(interval, ((System.Timers.Timer)Field("timer")).Interval);
            addIn.Dispose();
        }

        [Fact]
        public void ShutdownStopsTheRefresh()
        {
            Start("", 1);
            client.RaiseShutdown();
            AssertRefreshStops();
        }
    }
}
