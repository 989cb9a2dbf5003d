using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Telrino.Common.Utilities;
using Telrino.OnTime.DataLayer;

namespace Telrino.OnTime.Settings
{
	/// <summary>
	/// The activation key that the activation server issues, kept as an XML file beside the
	/// settings file.
	/// </summary>
	public class ActivationKey
	{
		public enum LicenseType
		{
			NamedUser,
			ConcurrentUser
		}

		public string ProductGUID { get; set; }
		public bool IsActive { get; set; }
		public bool IsDemo { get; set; }
		public bool IsNewInstallation { get; set; }
		public DateTime ExpirationDate { get; set; }
		public LicenseType ActivationKeyLicenseType { get; set; }
		public List<ValidProducts> Products { get; set; } = new List<ValidProducts>();
		// The newest product version that the key allows.
		public int AllowedVersion { get; set; }
		public int BetaVersion { get; set; }
		public DateTime BetaExpiration { get; set; }
		public bool HasMaintenance { get; set; }
		public DateTime MaintenanceExpiration { get; set; }

		internal static string KeyPath
		{
			get { return BesideSettings("Activation.key"); }
		}

		// The activation id of the last successful activation.
		internal static string IdPath
		{
			get { return BesideSettings("Activation.id"); }
		}

		private static string BesideSettings(string fileName)
		{
			return Path.Combine(Path.GetDirectoryName(Utils.GetConfigPath()), fileName);
		}

		/// <summary>
		/// Reads the local key; null when there is none.
		/// </summary>
		public static ActivationKey Deserialize()
		{
			if (!File.Exists(KeyPath))
				return null;
			using (FileStream stream = File.OpenRead(KeyPath))
				return (ActivationKey)new XmlSerializer(typeof(ActivationKey)).Deserialize(stream);
		}

		public static string GetActivationGuid()
		{
			return File.Exists(IdPath) ? File.ReadAllText(IdPath) : null;
		}

		public DateTime GetProductExpiration()
		{
			return ExpirationDate;
		}

		public bool IsProperlyLicensed()
		{
			return IsActive && ExpirationDate >= TimeUtils.NowCs;
		}

		public bool IsVersionAllowed(int version)
		{
			return version <= AllowedVersion;
		}

		/// <summary>
		/// The key's beta expiration; isBeta tells whether the version is the key's beta and that
		/// beta has not expired.
		/// </summary>
		public DateTime GetBetaExpiration(int version, out bool isBeta)
		{
			isBeta = version == BetaVersion && BetaExpiration >= TimeUtils.NowCs;
			return BetaExpiration;
		}

		public bool VerifyClientAccess(ValidProducts product)
		{
			return Products.Contains(product);
		}
	}
}
