using System.Drawing;
using System.Windows.Forms;

namespace MsnBrimelin
{
    /// <summary>
    /// OK saves the user name and refresh interval to the settings; Cancel changes nothing.
    /// </summary>
    class OptionsDialog : Form
    {
        private TextBox userNameBox = new TextBox();
        private NumericUpDown refreshIntervalBox = new NumericUpDown();

        public OptionsDialog()
        {
            Text = "Msn Brimelin.com Addin Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 110);

            userNameBox.SetBounds(170, 10, 120, 20);
            userNameBox.Text = Properties.Settings.Default.UserName;
            refreshIntervalBox.SetBounds(170, 40, 120, 20);
            // NumericUpDown's default Maximum is 100, and setting Value outside the range throws,
            // so Maximum is raised before Value is set. The default Minimum of 0 still applies,
            // and it keeps the int cast on OK from overflowing.
            refreshIntervalBox.Maximum = int.MaxValue;
            refreshIntervalBox.Value = Properties.Settings.Default.RefreshInterval;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 75) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 75) };
            // Only OK saves. The button's DialogResult closes the dialog after this handler has
            // run, and Cancel has no handler, so it changes nothing.
            ok.Click += (e, m) =>
            {
                Properties.Settings.Default.UserName = userNameBox.Text;
                Properties.Settings.Default.RefreshInterval = (int)refreshIntervalBox.Value;
                Properties.Settings.Default.Save();
            };
            // Enter and Escape press these buttons, and the tests find the buttons through these
            // properties.
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.AddRange(new Control[] {
                new Label { Text = "Brimelin.com user name:", Location = new Point(10, 13), AutoSize = true },
                new Label { Text = "Refresh interval (seconds):", Location = new Point(10, 43), AutoSize = true },
                userNameBox, refreshIntervalBox, ok, cancel });
        }
    }
}
