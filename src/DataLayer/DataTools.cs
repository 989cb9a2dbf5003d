using System;

using Npgsql;

using Telrino.OnTime.Settings;

namespace Telrino.OnTime.DataLayer
{
	public enum ValidProducts
	{
		OnTime
	}

	public static class DataTools
	{
		public static ValidProducts CurrentClientType { get; set; }

		/// <summary>
		/// True when the connection string is the address of a web service instead of a database.
		/// </summary>
		public static bool UseWebService(string conString)
		{
			Uri uri;
			return Uri.TryCreate(conString, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Opens a connection with the settings that the program stored on the AppDomain.
		/// </summary>
		internal static NpgsqlConnection OpenConnection()
		{
			return Open(((AppSettings)AppDomain.CurrentDomain.GetData("AppSettings")).ConString);
		}

		internal static NpgsqlConnection Open(string conString)
		{
			NpgsqlConnection con = new NpgsqlConnection(conString);
			con.Open();
			return con;
		}

		/// <summary>
		/// A command whose values are the parameters @p0, @p1 and so on.
		/// </summary>
		internal static NpgsqlCommand Command(NpgsqlConnection con, string sql, params object[] values)
		{
			NpgsqlCommand cmd = new NpgsqlCommand(sql, con);
			for (int i = 0; i < values.Length; i++)
				cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
			return cmd;
		}
	}
}
