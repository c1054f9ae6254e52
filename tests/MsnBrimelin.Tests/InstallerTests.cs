using System;
using System.Collections;
using System.Configuration.Install;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace MsnBrimelin.Tests
{
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// Dispose deletes this whole tree of the current user.
        /// </summary>
        private const string Messenger = "Software\\Microsoft\\MSNMessenger";
        private const string Profiles = Messenger + "\\PerPassportSettings\\";

        public InstallerTests()
        {
            // Clears leftovers from an earlier run. A missing tree is no error, because
            // throwOnMissingSubKey is false.
            Dispose();
            foreach (string profile in new[] { "0", "1", "2" })
                Registry.CurrentUser.CreateSubKey(Profiles + profile).Close();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Messenger, false);
        }

        private static void Run(bool install)
        {
            // The add-in's path is dir plus "\\MsnBrimelin.dll", stored as UTF-16 bytes:
            // "/opt\\MsnBrimelin.dll".
            InstallerSupport installer = new InstallerSupport { Context = new InstallContext(null, new[] { "dir=/opt" }) };
            if (install)
                installer.Install(new Hashtable());
            else
                installer.Uninstall(new Hashtable());
        }

        private static RegistryKey Open(string key)
        {
            return Registry.CurrentUser.OpenSubKey(Profiles + key);
        }

        [Fact]
        public void InstallRegistersTheAddInInEveryProfileButZero()
        {
            Run(true);
            byte[] path = Encoding.Unicode.GetBytes("/opt\\MsnBrimelin.dll");
            foreach (string profile in new[] { "1", "2" })
            {
                Assert.Equal(path, Open(profile).GetValue("CurrentAgentAddIn"));
                RegistryKey addIn = Open(profile + "\\InstalledAddInsList\\MsnBrimelin.dll");
                Assert.Equal(path, addIn.GetValue("AssemblyPath"));
                Assert.Equal("", addIn.GetValue("StateObjectStoreName"));
                Assert.Equal(new byte[] { 1, 0, 0, 0 }, addIn.GetValue("Type"));
            }
            // Profile "0" must stay untouched.
            Assert.Empty(Open("0").GetValueNames());
            Assert.Empty(Open("0").GetSubKeyNames());
            // Installing with no Messenger key at all must not throw.
            Dispose();
            Run(true);
        }

        [Fact]
        public void UninstallEmptiesTheAddInDeletesItsKeyAndBearsMissingKeys()
        {
            Run(true);
            // Checks that uninstall tolerates a profile with no add-in list.
            Registry.CurrentUser.DeleteSubKeyTree(Profiles + "2\\InstalledAddInsList");
            Run(false);
            foreach (string profile in new[] { "1", "2" }) // Mono reads an empty binary value back as null
                Assert.Empty((byte[])Open(profile).GetValue("CurrentAgentAddIn") ?? new byte[0]);
            Assert.Empty(Open("1\\InstalledAddInsList").GetSubKeyNames());
            // Uninstalling with no Messenger key at all must not throw.
            Dispose();
            Run(false);
        }
    }
}
