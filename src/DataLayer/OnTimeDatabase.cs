using Npgsql;

using Telrino.OnTime.DataLayer.Exceptions;

namespace Telrino.OnTime.DataLayer
{
	/// <summary>
	/// The program's PostgreSQL database.
	/// </summary>
	public class OnTimeDatabase
	{
		public OnTimeDatabase(string conString)
		{
			ConnectionString = conString;
		}

		public string ConnectionString { get; set; }

		/// <summary>
		/// Opens a connection; any failure answers false.
		/// </summary>
		public bool CanConnect()
		{
			try
			{
				using (DataTools.Open(ConnectionString))
					return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// A database whose flag cannot be read is taken as not hosted; the version check then
		/// reports why it cannot be read.
		/// </summary>
		public bool GetIsHosted()
		{
			try
			{
				return (bool)ReadInfo("SELECT is_hosted FROM database_info");
			}
			catch (NpgsqlException)
			{
				return false;
			}
		}

		public int GetDatabaseVersion()
		{
			try
			{
				return (int)ReadInfo("SELECT version FROM database_info");
			}
			catch (PostgresException ex) when (ex.SqlState == PostgresErrorCodes.InsufficientPrivilege)
			{
				throw new SqlPermissionDeniedException(ex.Message, ex);
			}
		}

		private object ReadInfo(string sql)
		{
			using (NpgsqlConnection con = DataTools.Open(ConnectionString))
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, con))
				return cmd.ExecuteScalar();
		}
	}
}
