/*
 * Runs the startup gate for a Windows Forms client: a working database connection, an activation
 * key valid for this product and version, a database schema at the product's version, and a
 * signed-in user. DoAppChecks drives two loops. The outer loop shows the connection dialog again
 * whenever a later step fails. The inner loop reloads the key or prompts for a new one. Once the
 * key passes, VerifyDatabaseVersion runs and then LoginUser. Settings, the current user and a lock
 * session id are published as AppDomain data for other code to read.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;

using Telrino.Common.ExceptionManagement;
using Telrino.Common.Utilities;
using Telrino.Common.Utilities.ExtensionMethods;

using Telrino.OnTime.DataLayer;
using Telrino.OnTime.DataLayer.Caches;
using Telrino.OnTime.DataLayer.Exceptions;
using Telrino.OnTime.Settings;
using Telrino.OnTimeConfiguration;

namespace Telrino.OnTime.ReportsManager
{
	public static class ApplicationCheck
	{

		/// <summary>
		/// Returns true after every check passes and the login is recorded. It returns false if the
		/// connection dialog is cancelled, a shutdown is requested, or the final licence check
		/// fails. Any other failure sets forceClose and breaks out of the inner loop, and the outer
		/// loop then shows the connection dialog again.
		/// </summary>
		public static bool DoAppChecks(AppSettings settings, string settingsPath, bool forceOTLogin, ValidProducts product)
		{
			// Marks a failed step and keeps the outer loop running.
			bool forceClose = false;
			// Makes the key-activity loop show the activation dialog even for an active key; set
			// after a version rejection.
			bool forceUpdateForVersion = false;
			// Limits the silent reactivation through ActivateKey to one attempt across both loops.
			bool checkUpgrade = false;
			// Records that the activation dialog was shown in this pass, so the beta branch does
			// not show it again.
			bool needsActivation = false;
			System.Resources.ResourceManager rm = Utils.GetResourceManager();

			OnTimeDatabase onTimeDb = new OnTimeDatabase(settings.ConString);
			ActivationKey ak = null;
			User user = null;
			do
			{
				if (!onTimeDb.CanConnect() || forceClose)
				{
					forceClose = false;

					//If the settings are not configured correctly show the connection form
					needsActivation = false;
					using (DatabaseConnectionForm connectionForm = new DatabaseConnectionForm())
					{
						connectionForm.SettingsPath = settingsPath;
						connectionForm.AskToCreateUser = false;
						if (connectionForm.ShowDialog() == DialogResult.Cancel)
							return false;
						settings = connectionForm.Settings;
						// The dialog may return a different settings object, so it is republished
						// for other readers.
						AppDomain.CurrentDomain.SetData("AppSettings", settings);
					}
					// Cached users from the previous connection are dropped before the new
					// connection string is used.
					UserCache.ResetAll(true);
					onTimeDb.ConnectionString = settings.ConString;
				}

				// A hosted database skips the version checks and is prompted only for demo keys
				// that have already expired.
				bool isHosted = onTimeDb.GetIsHosted();
				bool reloadKey = true;
				do
				{
					bool checkKey = true;
					// reloadKey is false only after a version rejection, so that the same key
					// reaches the activity loop below.
					if (reloadKey)
					{
						ak = ActivationKey.Deserialize();
						if (ak == null)//No local activation key.
						{
							if (!checkUpgrade)//no local activation yet, try the stored activation id first
							{
								string activationID = ActivationKey.GetActivationGuid();
								if (!string.IsNullOrEmpty(activationID))
								{
									checkUpgrade = true;
									// continue restarts the inner loop, which reloads the key that
									// the activation may have just stored locally.
									if (ProductActivationForm.ActivateKey(settings.ActivationURL, activationID, true))
										continue;
								}
							}
							//no activation found, show the form
							using (ProductActivationForm paf = new ProductActivationForm())
							{
								paf.Settings = settings;
								paf.SettingsPath = settingsPath;
								if (paf.ShowDialog() == DialogResult.Cancel)
								{
									forceClose = true;
									break;
								}
								ak = ActivationKey.Deserialize();
								needsActivation = true;
							}
							// The key came straight from the activation form, so its activity and
							// expiry checks are skipped on this pass.
							checkKey = false;
						}
					}
					reloadKey = true;

					if (checkKey)
					{
						// A cancel breaks only out of this while loop, so the forceClose test
						// below carries it out of the inner loop.
						while (!ak.IsActive || forceUpdateForVersion)//Check to see if the license is active
						{
							forceUpdateForVersion = false;
							using (ProductActivationForm paf = new ProductActivationForm())
							{
								paf.Settings = settings;
								paf.SettingsPath = settingsPath;
								if (paf.ShowDialog() == DialogResult.Cancel)
								{
									forceClose = true;
									break;
								}
							}

							ak = ActivationKey.Deserialize();
							needsActivation = true;
						}

						if (forceClose)
							break;

						var expireDate = ak.GetProductExpiration();
						if (ak.IsDemo || ak.IsNewInstallation)
						{
							// A demo or new-install key that expires in, say, three months is
							// under a year away. A non-hosted install is then prompted, while a
							// hosted one is prompted only once the date has passed.
							if (expireDate < TimeUtils.NowCs.AddYears(1))
							{
								if (!isHosted || expireDate < TimeUtils.NowCs)
								{
									using (ProductActivationForm paf = new ProductActivationForm())
									{
										paf.Settings = settings;
										paf.SettingsPath = settingsPath;
										if (paf.ShowDialog() == DialogResult.Cancel)
										{
											forceClose = true;
											break;
										}
									}
									ak = ActivationKey.Deserialize();
									needsActivation = true;
								}
							}
						}

						// A concurrent-user licence with a web-service connection string is
						// rejected and sent back to the connection dialog.
						if (ak.ActivationKeyLicenseType == ActivationKey.LicenseType.ConcurrentUser &&
							DataTools.UseWebService(onTimeDb.ConnectionString))
						{
							forceClose = true;
							break;
						}
					}

					if (!ak.VerifyClientAccess(product))
					{
						MessageBox.Show(
							OnTimeLocalization.GetString("startup_NoClientAccessMessage", rm),
							OnTimeLocalization.GetString("startup_NoClientAccessHeader", rm));
						forceClose = true;
						break;
					}

					int productVersion = GetProductVersion(product);

					bool isBeta;
					// Only the isBeta flag is used; the returned expiration is discarded.
					ak.GetBetaExpiration(productVersion, out isBeta);

					if (!isHosted)
					{
						bool isValidPubDate = ak.IsVersionAllowed(productVersion);

						// First tries one silent reactivation with the key's product GUID. After
						// that, it shows the message and continues with the key kept, so the
						// activity loop shows the activation dialog.
						if (!isValidPubDate && !isBeta)
						{
							if (!checkUpgrade)//try reactivating once before rejecting the version
							{
								checkUpgrade = true;
								if (ProductActivationForm.ActivateKey(settings.ActivationURL, ak.ProductGUID, true))
									continue;
							}
							MessageBox.Show(
								OnTimeLocalization.GetString("startup_NoClientVersionMessage", rm),
								OnTimeLocalization.GetString("startup_NoClientVersionHeader", rm));
							forceUpdateForVersion = true;
							reloadKey = false;
							continue;
						}
					}

					// Beta builds on a paid, non-hosted key: the activation dialog is shown unless
					// it was already shown this pass. Then, if maintenance is missing or expired,
					// the user must answer Yes to go on.
					if (isBeta && !ak.IsDemo && !ak.IsNewInstallation && !isHosted)
					{
						if (!needsActivation)
						{
							using (ProductActivationForm paf = new ProductActivationForm())
							{
								paf.Settings = settings;
								paf.SettingsPath = settingsPath;
								if (paf.ShowDialog() == DialogResult.Cancel)
								{
									forceClose = true;
									break;
								}
							}
							ak = ActivationKey.Deserialize();
							needsActivation = true;
						}

						if (
							(!ak.HasMaintenance || ak.MaintenanceExpiration < TimeUtils.NowCs) &&
							MessageBox.Show(
								String.Format(OnTimeLocalization.GetString("startup_NoMaintenanceBetaMessage", rm), Assembly.GetExecutingAssembly().GetAssemblyVersionMajMin(), Environment.NewLine),
								OnTimeLocalization.GetString("startup_NoMaintenanceBetaHeader", rm),
								MessageBoxButtons.YesNo) != DialogResult.Yes)
						{
							forceClose = true;
							break;
						}
					}

					bool forceShutdown = false;
					// A shutdown request ends startup at once; any other database failure goes
					// back to the connection dialog.
					if (!VerifyDatabaseVersion(onTimeDb, product, settings, settingsPath, ak, out forceShutdown))
					{
						if (forceShutdown)
							return false;

						forceClose = true;
						break;
					}

					user = LoginUser(forceOTLogin, settings, settingsPath, product);
					if (user == null)
					{
						forceClose = true;
						break;
					}

					// Success leaves forceClose false, which also ends the outer loop.
					break;

				} while (true);

			} while (forceClose);

			// Runs once after both loops; a failure here ends startup without a retry.
			if (!ak.IsProperlyLicensed())
			{
				MessageBox.Show(
					OnTimeLocalization.GetString("activationData_LicenseBadNonAdminMessage", rm),
					OnTimeLocalization.GetString("activationData_LicenseBadNonAdminHeader", rm),
					MessageBoxButtons.OK);
				return false;
			}

			AuthUserLogins.LogUserLogin(user, product, LoginResult.Success, null, null);

			// A new lock session id is made on each successful start.
			AppDomain.CurrentDomain.SetData("LockSessionId", Guid.NewGuid().ToString());

			return true;
		}

		private static int GetProductVersion(ValidProducts product)
		{
			return 14100;
		}

		/// <summary>
		/// Returns the user to use across the OnTime Applications
		/// </summary>
		/// <param name="forceOTLogin">When set to true the OnTime login dialog box is shown even if windows security detects a user</param>
		/// <param name="settings">Specifies the internal settings for the application</param>
		public static User LoginUser(bool forceOTLogin, AppSettings settings, string settingsPath, ValidProducts product)
		{
			try
			{
				//Windows Logins
				User user;
				using (WindowsIdentity wi = WindowsIdentity.GetCurrent())
				{
					// The lower-cased Windows account name is the lookup key.
					user = new Users().GetByWindowsId(wi.Name.ToLower());
				}

				if (user != null && user.UseWindowsAuth && user.IsActive && !forceOTLogin)
				{
					SetUserAndCulture(user);
					return user;
				}

				//Saved Password Login
				string loginId = settings.GetRememberMeLoginId();
				if (!string.IsNullOrEmpty(loginId))
				{
					user = new Users().GetByLoginId(loginId);

					if (user != null && user.IsActive && !forceOTLogin)
					{
						SetUserAndCulture(user);
						return user;
					}
				}

				//OnTime Login
				using (LoginForm lp = new LoginForm())
				{
					lp.Product = product;
					lp.Settings = settings;
					lp.SettingsPath = settingsPath;

					if (lp.ShowDialog() != DialogResult.OK)
						return null;

					user = lp.CurrentUser;

					// The remember-me choice is stored for the next start.
					settings.SetRememberMe(lp.RememberMe, user);
				}
				SetUserAndCulture(user);
				return user;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Login Failed");
				return null;
			}
		}

		/// <summary>
		/// Publishes the user, then applies the user's culture to the current thread. An empty
		/// culture string leaves the thread's culture as it is. A culture name of two characters or
		/// fewer, or an ArgumentException, falls back to the default and clears the value on the
		/// in-memory user.
		/// </summary>
		private static void SetUserAndCulture(User user)
		{
			AppDomain.CurrentDomain.SetData("CurrentUser", user);
			Utils.SetCurrentUserId(user.UserId, false);

			//Localization here
			bool setToDefaultCulture = false;
			if (user.CultureInfo.Length > 0)
			{
				try
				{
					System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture(user.CultureInfo);
					if (ci.Name.Length > 2)
					{
						System.Threading.Thread.CurrentThread.CurrentCulture = ci;
						System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
					}
					else
						setToDefaultCulture = true;
				}
				catch (ArgumentException ex)
				{
					ExceptionManager.Publish(ex);
					setToDefaultCulture = true;
				}
			}

			if (setToDefaultCulture)
			{
				user.CultureInfo = string.Empty;
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CurrentCulture;
				System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// Compares the database version with the product version. If the database is older, the
		/// upgrade wizard must return Yes. If it is newer, the method warns, opens the download
		/// page and returns false. Read errors show a message and return false, with a separate
		/// message for denied permissions. On success, any pending installer data in the settings
		/// is cleared.
		/// </summary>
		public static bool VerifyDatabaseVersion(OnTimeDatabase onTimeDb, ValidProducts product, AppSettings settings, string settingsPath, ActivationKey ak, out bool forceShutdown)
		{
			forceShutdown = false;
			int databaseVersion;
			var rm = Utils.GetResourceManager();

			try
			{
				databaseVersion = onTimeDb.GetDatabaseVersion();
			}
			catch (SqlPermissionDeniedException)
			{
				MessageBox.Show(
					OnTimeLocalization.GetString("application_Error_SqlPermissionDeniedMessage", rm),
					OnTimeLocalization.GetString("application_Error_SqlPermissionDenied", rm));
				return false;
			}
			catch
			{
				MessageBox.Show(
					OnTimeLocalization.GetString("error_SqlErrorMessage", rm),
					OnTimeLocalization.GetString("manageDatabase_Error_SqlError", rm));
				return false;
			}

			int productVersion = GetProductVersion(product);

			if (databaseVersion < productVersion)
			{
				using (UpgradeDbWizard udw = new UpgradeDbWizard())
				{
					udw.Database = onTimeDb;
					udw.Settings = settings;
					if (udw.ShowDialog() != DialogResult.Yes)
						return false;
				}
				// The upgrade may change user rows, so the caches are reset.
				UserCache.ResetAll(true);
			}
			else if (databaseVersion > productVersion)
			{
				MessageBox.Show(
					OnTimeLocalization.GetString("application_DB_Needs_Upgrade_Message", rm),
					OnTimeLocalization.GetString("application_DB_Needs_Upgrade_Header", rm),
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				Process.Start("http://www.vendor.example/ontimelinks/downloads");
				return false;
			}

			if (settings.InstallerVersion != null)
			{
				settings.InstallerVersion = null;
				settings.InstallerUrl = null;
				settings.InstallerCache = null;
				// -1 marks the installer size as unset.
				settings.InstallerSize = -1;
				settings.InstallerHash = null;
			}

			return true;
		}
	}
}
