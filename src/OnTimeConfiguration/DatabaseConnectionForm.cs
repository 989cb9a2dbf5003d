/*
 * Shows a one-field dialog that edits the connection string. OnLoad reads the settings from
 * SettingsPath, so SettingsPath must be set before the form is shown. OK writes the typed string
 * back to that same file and closes the dialog with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

using Telrino.OnTime.Settings;

namespace Telrino.OnTimeConfiguration
{
	/// <summary>
	/// Asks for the database connection string and saves it in the settings file.
	/// </summary>
	public class DatabaseConnectionForm : Form
	{
		internal TextBox conStringBox = new TextBox { Width = 400 };

		public string SettingsPath { get; set; }
		public bool AskToCreateUser { get; set; }
		public AppSettings Settings { get; private set; }

		public DatabaseConnectionForm()
		{
			Button ok = new Button { Text = "OK" };
			ok.Click += delegate
			{
				Settings.ConString = conStringBox.Text;
				Settings.Serialize(SettingsPath);
				DialogResult = DialogResult.OK;
			};
			DialogLayout.Build(this, "Database Connection", ok, "Connection string", conStringBox);
		}

		protected override void OnLoad(EventArgs e)
		{
			// A missing settings file gives the default settings, so the box may start empty.
			Settings = AppSettings.Deserialize(SettingsPath);
			conStringBox.Text = Settings.ConString;
			base.OnLoad(e);
		}
	}
}
