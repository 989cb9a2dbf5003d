using System;

namespace Telrino.Common.ExceptionManagement
{
	public static class ExceptionManager
	{
		/// <summary>
		/// Writes the exception to the error output.
		/// </summary>
		public static void Publish(Exception ex)
		{
			Console.Error.WriteLine(ex);
		}
	}
}
