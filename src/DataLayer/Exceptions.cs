using System;

namespace Telrino.OnTime.DataLayer.Exceptions
{
	/// <summary>
	/// The database refused the read for lack of rights.
	/// </summary>
	public class SqlPermissionDeniedException : Exception
	{
		public SqlPermissionDeniedException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
