/*
 * Drives the database version check against the test database, with the version row set by hand.
 * One test sets an older version and expects the upgrade dialog to run schema.sql. The other sets
 * the current version and expects no dialog and a cleared InstallerVersion, then repeats the check
 * with a role that is denied the read.
 */
using Xunit;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.Settings;

namespace Telrino.OnTime.ReportsManager.Tests
{
	public class DatabaseVersionTests
	{
		[Fact]
		public void OlderDatabaseIsUpgradedByTheWizard()
		{
			string path;
			AppSettings settings = TestSupport.NewSettings(out path);
			TestSupport.Sql("UPDATE database_info SET version = @p0", 14000);
			bool result = false, forceShutdown;

			var dialogs = TestSupport.Answer(
				() => result = ApplicationCheck.VerifyDatabaseVersion(new OnTimeDatabase(TestSupport.ConString), ValidProducts.OnTime, settings, path, null, out forceShutdown),
				form => form.AcceptButton.PerformClick());

			Assert.True(result);
			Assert.Equal(new[] { "Upgrade Database" }, dialogs);
			// 14100 is the version that schema.sql writes, so the upgrade moved the row up from
			// 14000.
			Assert.Equal(14100, TestSupport.Sql("SELECT version FROM database_info"));
		}

		[Fact]
		public void SameVersionClearsTheInstallerAndADeniedReadFails()
		{
			string path;
			AppSettings settings = TestSupport.NewSettings(out path);
			TestSupport.Sql("UPDATE database_info SET version = @p0", 14100);
			settings.InstallerVersion = "14.2";
			bool result = false, forceShutdown;

			// This call has no steps: any dialog here would be closed and its title recorded,
			// which would fail the later title check.
			var dialogs = TestSupport.Answer(() => result = ApplicationCheck.VerifyDatabaseVersion(new OnTimeDatabase(TestSupport.ConString), ValidProducts.OnTime, settings, path, null, out forceShutdown));
			Assert.True(result);
			Assert.Null(settings.InstallerVersion);

			// A role that may not read the version row gets the permission message.
			dialogs.AddRange(TestSupport.Answer(() => result = ApplicationCheck.VerifyDatabaseVersion(new OnTimeDatabase("Host=127.0.0.1;Username=reports_noread;Password=reports;Database=reports_test"), ValidProducts.OnTime, settings, path, null, out forceShutdown)));
			Assert.False(result);
			Assert.Equal(new[] { "Permission Denied" }, dialogs);
		}
	}
}
