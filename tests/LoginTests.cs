/*
 * Exercises the sign-in at start-up against a users table reset to one user, ann. The dialog test
 * expects a wrong password to show the failure message and then the same login dialog again. A
 * right password with Remember me then signs in, and the next start skips the dialog. The Windows
 * test matches the current account by its lower-cased name, and expects the dialog for an inactive
 * user or a forced login.
 */
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

using Xunit;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.Settings;
using Telrino.OnTimeConfiguration;

namespace Telrino.OnTime.ReportsManager.Tests
{
	public class LoginTests
	{
		// Leaves one user, whose password is "secret"; with windows, the current account is theirs.
		private static void SetUser(bool windows, bool active, string culture)
		{
			TestSupport.Sql("TRUNCATE users");
			TestSupport.Sql(
				"INSERT INTO users (login_id, password_hash, windows_id, use_windows_auth, is_active, culture_info) VALUES ('ann', encode(sha256(convert_to(@p0, 'UTF8')), 'hex'), @p1, @p2, @p3, @p4)",
				"secret", WindowsIdentity.GetCurrent().Name.ToLower(), windows, active, culture);
		}

		private static void Login(Form form, string password, bool rememberMe)
		{
			LoginForm login = (LoginForm)form;
			login.loginIdBox.Text = "ann";
			login.passwordBox.Text = password;
			login.rememberMeBox.Checked = rememberMe;
			// Pressing the accept button runs LoginForm's check just as a click would.
			form.AcceptButton.PerformClick();
		}

		[Fact]
		public void LoginDialogSignsInAndRemembersTheLoginId()
		{
			SetUser(false, true, "");
			string path;
			AppSettings settings = TestSupport.NewSettings(out path);
			User user = null;

			var dialogs = TestSupport.Answer(
				() => user = ApplicationCheck.LoginUser(false, settings, path, ValidProducts.OnTime),
				form => Login(form, "wrong", false),
				form => form.Close(),
				form => Login(form, "secret", true));

			Assert.Equal(new[] { "Login", "Login Failed", "Login" }, dialogs);
			Assert.Equal("ann", user.LoginId);

			// The next start signs in with the remembered login id, without the dialog.
			user = null;
			dialogs = TestSupport.Answer(() => user = ApplicationCheck.LoginUser(false, AppSettings.Deserialize(path), path, ValidProducts.OnTime));
			Assert.Empty(dialogs);
			Assert.Equal("ann", user.LoginId);
		}

		[Fact]
		public void WindowsSignInRules()
		{
			string path;
			AppSettings settings = TestSupport.NewSettings(out path);
			User user = null;

			// An inactive Windows user, or forceOTLogin, gets the login dialog.
			SetUser(true, false, "");
			var dialogs = TestSupport.Answer(() => user = ApplicationCheck.LoginUser(false, settings, path, ValidProducts.OnTime));
			// The second user has an unknown culture name. With forceOTLogin true the dialog is
			// shown anyway and then closed, so user stays null.
			SetUser(true, true, "xx-nowhere");
			dialogs.AddRange(TestSupport.Answer(() => user = ApplicationCheck.LoginUser(true, settings, path, ValidProducts.OnTime)));
			Assert.Equal(new[] { "Login", "Login" }, dialogs);
			Assert.Null(user);

			// An unknown culture is cleared on the user and the culture stays as it was.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Without forcing, the same active Windows user signs in with no dialog.
			dialogs = TestSupport.Answer(() => user = ApplicationCheck.LoginUser(false, settings, path, ValidProducts.OnTime));
			Assert.Empty(dialogs);
			Assert.Equal("", user.CultureInfo);
			Assert.Equal(culture, Thread.CurrentThread.CurrentCulture);
		}
	}
}
