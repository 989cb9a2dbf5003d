/*
 * Starts the reports manager: it loads settings from the config path and publishes them as
 * AppDomain data. It opens ManageReports only when DoAppChecks passes, and exits otherwise.
 */
using System;
using System.Windows.Forms;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.DataLayer.Caches;
using Telrino.OnTime.ReportDesigner;
using Telrino.OnTime.Settings;
using Telrino.Common.Utilities;

namespace Telrino.OnTime.ReportsManager
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the ReportsManager application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			DataTools.CurrentClientType = ValidProducts.OnTime;

			string settingsPath = Utils.GetConfigPath();
			AppSettings settings = AppSettings.Deserialize(settingsPath);
			AppDomain.CurrentDomain.SetData("AppSettings", settings);

			// Both caches follow the same setting, which is applied before the checks, since those
			// checks reset UserCache.
			UserCache.EnableCache = settings.EnableDataCache;
			AccountCache.EnableCache = settings.EnableDataCache;

			if (ApplicationCheck.DoAppChecks(settings, settingsPath, false, ValidProducts.OnTime))
				Application.Run(new ManageReports());
		}
	}
}
