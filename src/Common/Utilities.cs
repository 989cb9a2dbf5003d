using System;
using System.IO;
using System.Resources;

namespace Telrino.Common.Utilities
{
	public static class Utils
	{
		/// <summary>
		/// The settings file in the user's application-data folder. The folder is made when it is
		/// missing, since the activation files are kept beside the settings file.
		/// </summary>
		public static string GetConfigPath()
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ReportsManager");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, "Settings.xml");
		}

		public static ResourceManager GetResourceManager()
		{
			return Telrino.OnTime.ReportsManager.Properties.Resources.ResourceManager;
		}

		/// <summary>
		/// The id of the signed-in user, kept for this process.
		/// </summary>
		public static int CurrentUserId { get; private set; }

		public static void SetCurrentUserId(int userId, bool persist)
		{
			CurrentUserId = userId;
		}
	}

	public static class TimeUtils
	{
		/// <summary>
		/// The current local time, which every expiry check compares against.
		/// </summary>
		public static DateTime NowCs
		{
			get { return DateTime.Now; }
		}
	}

	public static class OnTimeLocalization
	{
		/// <summary>
		/// Reads a string for the current UI culture.
		/// </summary>
		public static string GetString(string key, ResourceManager rm)
		{
			return rm.GetString(key);
		}
	}
}
