using System.IO;
using System.Xml.Serialization;

using Telrino.OnTime.DataLayer;

namespace Telrino.OnTime.Settings
{
	/// <summary>
	/// The program's settings, kept as an XML file.
	/// </summary>
	public class AppSettings
	{
		public string ConString { get; set; }
		public bool EnableDataCache { get; set; }
		public string ActivationURL { get; set; }
		public string RememberMeLoginId { get; set; }
		public string InstallerVersion { get; set; }
		public string InstallerUrl { get; set; }
		public string InstallerCache { get; set; }
		public long InstallerSize { get; set; } = -1;
		public string InstallerHash { get; set; }

		// The file these settings were read from, which SetRememberMe saves.
		private string path;

		/// <summary>
		/// Reads the settings file; a missing file gives the defaults.
		/// </summary>
		public static AppSettings Deserialize(string path)
		{
			AppSettings settings = new AppSettings();
			if (File.Exists(path))
			{
				using (FileStream stream = File.OpenRead(path))
					settings = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
			}
			settings.path = path;
			return settings;
		}

		public void Serialize(string path)
		{
			this.path = path;
			using (FileStream stream = File.Create(path))
				new XmlSerializer(typeof(AppSettings)).Serialize(stream, this);
		}

		public string GetRememberMeLoginId()
		{
			return RememberMeLoginId;
		}

		/// <summary>
		/// Stores or clears the remembered login id and saves the settings file.
		/// </summary>
		public void SetRememberMe(bool rememberMe, User user)
		{
			RememberMeLoginId = rememberMe ? user.LoginId : null;
			Serialize(path);
		}
	}
}
