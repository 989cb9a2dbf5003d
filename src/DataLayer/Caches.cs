using System.Collections.Generic;

namespace Telrino.OnTime.DataLayer.Caches
{
	/// <summary>
	/// Users already read, kept while the data cache is enabled.
	/// </summary>
	public static class UserCache
	{
		internal static readonly Dictionary<string, User> ByKey = new Dictionary<string, User>();

		public static bool EnableCache { get; set; }

		public static void ResetAll(bool force)
		{
			ByKey.Clear();
		}
	}

	public static class AccountCache
	{
		public static bool EnableCache { get; set; }
	}
}
