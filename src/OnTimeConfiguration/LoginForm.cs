/*
 * Checks a login id and password against the users table through Users.GetByLoginId and keeps the
 * user that matches. An unknown id, an inactive user and a wrong password all give the same
 * message and leave the dialog open. Only a match sets CurrentUser and closes the dialog with OK.
 * RememberMe only passes on the state of the check box for the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.Settings;

namespace Telrino.OnTimeConfiguration
{
	/// <summary>
	/// Signs a user in with login id and password.
	/// </summary>
	public class LoginForm : Form
	{
		internal TextBox loginIdBox = new TextBox { Width = 250 };
		internal TextBox passwordBox = new TextBox { Width = 250, UseSystemPasswordChar = true };
		internal CheckBox rememberMeBox = new CheckBox { Text = "Remember me", AutoSize = true };

		public ValidProducts Product { get; set; }
		public AppSettings Settings { get; set; }
		public string SettingsPath { get; set; }
		public User CurrentUser { get; private set; }

		public bool RememberMe
		{
			get { return rememberMeBox.Checked; }
		}

		public LoginForm()
		{
			Button ok = new Button { Text = "OK" };
			ok.Click += delegate
			{
				User user = new Users().GetByLoginId(loginIdBox.Text);
				if (user == null || !user.IsActive || user.PasswordHash != Hash(passwordBox.Text))
				{
					MessageBox.Show("The login id or the password is wrong.", "Login Failed");
					return;
				}
				CurrentUser = user;
				DialogResult = DialogResult.OK;
			};
			DialogLayout.Build(this, "Login", ok, "Login id", loginIdBox, "Password", passwordBox, rememberMeBox);
		}

		// The SHA-256 of the password in lower-case hex, as the users table keeps it.
		private static string Hash(string password)
		{
			using (SHA256 sha = SHA256.Create())
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "").ToLowerInvariant();
		}
	}
}
