using System;
using System.Reflection;

namespace Telrino.Common.Utilities.ExtensionMethods
{
	public static class AssemblyExtensions
	{
		/// <summary>
		/// The assembly version as "major.minor".
		/// </summary>
		public static string GetAssemblyVersionMajMin(this Assembly assembly)
		{
			Version version = assembly.GetName().Version;
			return version.Major + "." + version.Minor;
		}
	}
}
