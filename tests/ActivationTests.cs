/*
 * Checks that a refused activation followed by Cancel ends start-up with false and leaves no key
 * file.
 */
using System.IO;

using Xunit;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.Settings;
using Telrino.OnTimeConfiguration;

namespace Telrino.OnTime.ReportsManager.Tests
{
	public class ActivationTests
	{
		[Fact]
		public void RefusedActivationThenCancelEndsStartUp()
		{
			string path;
			AppSettings settings = TestSupport.NewSettings(out path);
			// The licence server's stand-in, which .ci/run starts.
			settings.ActivationURL = "http://127.0.0.1:8099/";
			bool result = true;

			// The steps answer the dialogs in order: type an id and press Activate, close the
			// failure message, cancel the activation dialog when it comes back, then cancel the
			// connection dialog.
			var dialogs = TestSupport.Answer(
				() => result = ApplicationCheck.DoAppChecks(settings, path, false, ValidProducts.OnTime),
				form =>
				{
					((ProductActivationForm)form).activationIdBox.Text = "an-activation-id";
					form.AcceptButton.PerformClick();
				},
				form => form.Close(),
				form => form.CancelButton.PerformClick(),
				form => form.CancelButton.PerformClick());

			Assert.False(result);
			Assert.Equal(new[] { "Product Activation", "Activation Failed", "Product Activation", "Database Connection" }, dialogs);
			// The refusal must stop the activation before KeyPath is written.
			Assert.False(File.Exists(ActivationKey.KeyPath));
		}
	}
}
