using Xunit;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.Settings;
using Telrino.OnTimeConfiguration;

namespace Telrino.OnTime.ReportsManager.Tests
{
	public class StartupTests
	{
		[Fact]
		public void UnreachableDatabaseAsksForTheConnectionUntilCancel()
		{
			string path;
			AppSettings settings = TestSupport.NewSettings(out path);
			settings.ConString = "Host=127.0.0.1;Port=1;Username=reports";
			const string typed = "Host=127.0.0.1;Port=2;Username=reports";
			bool result = true;

			var dialogs = TestSupport.Answer(
				() => result = ApplicationCheck.DoAppChecks(settings, path, false, ValidProducts.OnTime),
				form =>
				{
					((DatabaseConnectionForm)form).conStringBox.Text = typed;
					form.AcceptButton.PerformClick();
				},
				form => form.CancelButton.PerformClick(),
				form => form.CancelButton.PerformClick());

			// The string is saved and start-up goes on with it; without a key the activation
			// dialog follows, and its Cancel brings the connection dialog back.
			Assert.False(result);
			Assert.Equal(new[] { "Database Connection", "Product Activation", "Database Connection" }, dialogs);
			Assert.Equal(typed, AppSettings.Deserialize(path).ConString);
		}
	}
}
