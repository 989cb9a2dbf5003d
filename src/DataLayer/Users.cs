/*
 * Reads users from the users table by one of two columns, and writes rows of the login log. Both
 * lookups go through Get, which builds a cache key from the column and the value. It uses
 * UserCache only while EnableCache is set, and that one flag decides both whether the cache is
 * read and whether it is filled. Both classes open their connections through
 * DataTools.OpenConnection, so the settings must already be stored on the AppDomain before any
 * call.
 */
using Npgsql;

using Telrino.OnTime.DataLayer.Caches;

namespace Telrino.OnTime.DataLayer
{
	public class User
	{
		public int UserId { get; set; }
		public string LoginId { get; set; }
		public string PasswordHash { get; set; }
		public bool UseWindowsAuth { get; set; }
		public bool IsActive { get; set; }
		public string CultureInfo { get; set; }
	}

	public class Users
	{
		public User GetByWindowsId(string windowsId)
		{
			return Get("windows_id", windowsId);
		}

		public User GetByLoginId(string loginId)
		{
			return Get("login_id", loginId);
		}

		private User Get(string column, string value)
		{
			// Key example: the column login_id and the value "ann" give "login_id:ann", so a
			// Windows-id lookup and a login-id lookup never share an entry.
			string key = column + ":" + value;
			User user;
			if (UserCache.EnableCache && UserCache.ByKey.TryGetValue(key, out user))
				return user;

			using (NpgsqlConnection con = DataTools.OpenConnection())
			using (NpgsqlCommand cmd = DataTools.Command(con, "SELECT user_id, login_id, password_hash, use_windows_auth, is_active, culture_info FROM users WHERE " + column + " = @p0", value))
			using (NpgsqlDataReader reader = cmd.ExecuteReader())
			{
				// When no row is found the result is null, which is not cached, so a later call
				// for the same value queries the database again.
				if (!reader.Read())
					return null;
				user = new User
				{
					UserId = reader.GetInt32(0),
					LoginId = reader.GetString(1),
					PasswordHash = reader[2] as string,
					UseWindowsAuth = reader.GetBoolean(3),
					IsActive = reader.GetBoolean(4),
					CultureInfo = reader.GetString(5)
				};
			}
			if (UserCache.EnableCache)
				UserCache.ByKey[key] = user;
			return user;
		}
	}

	public enum LoginResult
	{
		Success
	}

	public static class AuthUserLogins
	{
		/// <summary>
		/// Writes one row of the login log.
		/// </summary>
		public static void LogUserLogin(User user, ValidProducts product, LoginResult result, string loginId, string message)
		{
			using (NpgsqlConnection con = DataTools.OpenConnection())
			using (NpgsqlCommand cmd = DataTools.Command(con, "INSERT INTO user_logins (user_id, product, result, login_id, message) VALUES (@p0, @p1, @p2, @p3, @p4)", user.UserId, (int)product, (int)result, loginId, message))
				cmd.ExecuteNonQuery();
		}
	}
}
