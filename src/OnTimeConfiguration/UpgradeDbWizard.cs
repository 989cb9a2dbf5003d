/*
 * Runs the embedded schema.sql script as one command on the database that Database names, then
 * closes the dialog with DialogResult.Yes. Any failure, from reading the resource to running the
 * script, is shown in a message box and leaves the dialog open, so the user can try again or
 * cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Npgsql;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.Settings;

namespace Telrino.OnTimeConfiguration
{
	/// <summary>
	/// Upgrades a database older than this client by running schema.sql on it.
	/// </summary>
	public class UpgradeDbWizard : Form
	{
		public OnTimeDatabase Database { get; set; }
		public AppSettings Settings { get; set; }

		public UpgradeDbWizard()
		{
			Button upgrade = new Button { Text = "Upgrade" };
			upgrade.Click += delegate
			{
				try
				{
					string script;
					// A missing resource gives a null stream, and the reader then throws into the
					// catch.
					using (StreamReader reader = new StreamReader(typeof(UpgradeDbWizard).Assembly.GetManifestResourceStream("schema.sql")))
						script = reader.ReadToEnd();
					using (NpgsqlConnection con = DataTools.Open(Database.ConnectionString))
					using (NpgsqlCommand cmd = new NpgsqlCommand(script, con))
						cmd.ExecuteNonQuery();
					DialogResult = DialogResult.Yes;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Upgrade Database");
				}
			};
			DialogLayout.Build(this, "Upgrade Database", upgrade, "The database is older than this client. Upgrade it now?");
		}
	}
}
