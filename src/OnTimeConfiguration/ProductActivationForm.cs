using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

using Telrino.OnTime.Settings;

namespace Telrino.OnTimeConfiguration
{
	/// <summary>
	/// Asks for an activation id and activates the product with it.
	/// </summary>
	public class ProductActivationForm : Form
	{
		internal TextBox activationIdBox = new TextBox { Width = 300 };

		public AppSettings Settings { get; set; }
		public string SettingsPath { get; set; }

		public ProductActivationForm()
		{
			Button activate = new Button { Text = "Activate" };
			activate.Click += delegate
			{
				if (ActivateKey(Settings.ActivationURL, activationIdBox.Text, false))
					DialogResult = DialogResult.OK;
			};
			DialogLayout.Build(this, "Product Activation", activate, "Activation id", activationIdBox);
		}

		/// <summary>
		/// Asks the activation server at url for the key of the activation id. On success the key
		/// and the id are stored beside the settings file and true is returned. A refusal or any
		/// other failure returns false, showing the reason unless silent.
		/// </summary>
		public static bool ActivateKey(string url, string activationId, bool silent)
		{
			try
			{
				string key;
				using (WebClient client = new WebClient())
					key = client.UploadString(url, activationId);
				File.WriteAllText(ActivationKey.KeyPath, key);
				File.WriteAllText(ActivationKey.IdPath, activationId);
				return true;
			}
			catch (Exception ex)
			{
				if (!silent)
					MessageBox.Show(ex.Message, "Activation Failed");
				return false;
			}
		}
	}
}
