using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Text;
using Microsoft.Win32;

namespace MsnBrimelin
{
	/// <summary>
	/// This lets the setup runtime find this class and call Install and Uninstall.
	/// </summary>
	[RunInstaller(true)]
	public class InstallerSupport : System.Configuration.Install.Installer
	{
		private System.ComponentModel.IContainer components=null;

		public InstallerSupport()
		{
			InitializeComponent();
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);

			using(RegistryKey k = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\MSNMessenger\\PerPassportSettings"))
			{
				if(k == null)
					return;
				foreach(string n in k.GetSubKeyNames())
				{
					// Install and Uninstall both skip subkey "0", so they touch the same profiles.
					if(n=="0")
						continue;
					using(RegistryKey pk = k.OpenSubKey(n, true))
					{
						// The path is stored as UTF-16LE bytes in a binary value, not a string
						// value. It is taken from the "dir" context parameter and is written again
						// below as AssemblyPath.
						pk.SetValue("CurrentAgentAddIn", Encoding.Unicode.GetBytes(Context.Parameters["dir"] + "\\MsnBrimelin.dll"), RegistryValueKind.Binary);

						using(RegistryKey addinsk = pk.CreateSubKey("InstalledAddInsList"))
						{
							using(RegistryKey addinski = addinsk.CreateSubKey("MsnBrimelin.dll"))
							{
								addinski.SetValue("AssemblyPath", Encoding.Unicode.GetBytes(Context.Parameters["dir"] + "\\MsnBrimelin.dll"), RegistryValueKind.Binary);
								addinski.SetValue("StateObjectStoreName", "", RegistryValueKind.String);

								// This is a four-byte binary value with only the first byte set to
								// 1.
								byte[] buf = new byte[4];
								buf[0] = 1;
								addinski.SetValue("Type", buf, RegistryValueKind.Binary);
							}
						}
					}
				}
			}
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);

			using(RegistryKey k = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\MSNMessenger\\PerPassportSettings"))
			{
				if(k == null)
					return;
				foreach(string n in k.GetSubKeyNames())
				{
					if(n=="0")
						continue;
					using(RegistryKey pk = k.OpenSubKey(n, true))
					{
						pk.SetValue("CurrentAgentAddIn", Encoding.Unicode.GetBytes(""), RegistryValueKind.Binary);

						// The list key may be absent. Passing false to DeleteSubKeyTree keeps a
						// missing add-in key from throwing.
						using(RegistryKey addinsk = pk.OpenSubKey("InstalledAddInsList", true))
							if(addinsk != null)
								addinsk.DeleteSubKeyTree("MsnBrimelin.dll", false);
					}
				}
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
