using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Npgsql;
using Xunit;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.Settings;

// The dialogs of all tests share one display, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telrino.OnTime.ReportsManager.Tests
{
	internal static class TestSupport
	{
		// The test database that .ci/run and the README make from schema.sql.
		internal const string ConString = "Host=127.0.0.1;Username=reports;Password=reports;Database=reports_test";

		/// <summary>
		/// Settings for a new file in the temp folder, on the test database, stored on the
		/// AppDomain as Program does.
		/// </summary>
		internal static AppSettings NewSettings(out string path)
		{
			path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			AppSettings settings = AppSettings.Deserialize(path);
			settings.ConString = ConString;
			AppDomain.CurrentDomain.SetData("AppSettings", settings);
			return settings;
		}

		internal static object Sql(string sql, params object[] values)
		{
			using (NpgsqlConnection con = DataTools.Open(ConString))
			using (NpgsqlCommand cmd = DataTools.Command(con, sql, values))
				return cmd.ExecuteScalar();
		}

		/// <summary>
		/// Runs call while a timer answers each dialog that it opens with the next step, and closes
		/// any dialog past the last step. Returns the titles of the dialogs in the order answered.
		/// </summary>
		internal static List<string> Answer(Action call, params Action<Form>[] steps)
		{
			List<string> titles = new List<string>();
			Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
			using (Timer timer = new Timer { Interval = 300 })
			{
				timer.Tick += delegate
				{
					if (Application.OpenForms.Count == 0)
						return;
					Form form = Application.OpenForms[Application.OpenForms.Count - 1];
					titles.Add(form.Text);
					Action<Form> step = queue.Count > 0 ? queue.Dequeue() : f => f.Close();
					// The step runs after this tick, so that a message box it opens does not hold
					// up the timer.
					form.BeginInvoke(step, form);
				};
				timer.Start();
				call();
			}
			return titles;
		}
	}
}
