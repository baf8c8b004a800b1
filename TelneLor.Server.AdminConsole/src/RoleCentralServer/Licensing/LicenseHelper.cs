/*
 * Checks a License's DRS and MRC statuses against sets of condition cases and turns the matching
 * cases into messages for the user. Each status is converted by enum name into a flag mask. A case
 * matches only when its DRS mask overlaps the DRS status and its MRC mask overlaps the MRC status.
 * AnyTrue gives a yes/no answer. ReportCentralServerLicensesViolation adds override texts directly
 * and adds at most one status message per license type, built from the per-type LicenseSettings.
 * The nested case classes build their fixed case lists once, in static constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer.Licensing
{
	internal static class LicenseHelper
	{
		/// <summary>
		/// Converts by name, not by numeric value, so every LicenseStatus member needs a
		/// LicenseStatusMask member with the same name; otherwise Enum.Parse throws
		/// ArgumentException.
		/// </summary>
		private static LicenseStatusMask ToMask(LicenseStatus source)
		{
			LicenseStatusMask mask = (LicenseStatusMask)
										Enum.Parse(typeof(LicenseStatusMask), source.ToString());

			return mask;
		}

		/// <summary>
		/// Extension method that returns true when at least one case matches. CheckCases builds its
		/// full list first, so every case is evaluated even after the first match.
		/// </summary>
		public static bool AnyTrue<TCaseClass>(this License centralServerLicenses, IEnumerable<TCaseClass> casesToCheck)
																		where TCaseClass : LicenseCase
		{
			bool anyTrue = CheckCases(centralServerLicenses, casesToCheck).Any();
			return anyTrue;
		}

		/// <summary>
		/// Both masks are computed once, before the loop. Matching cases are returned in input
		/// order, and duplicate cases are kept. An empty input gives an empty list.
		/// </summary>
		private static IEnumerable<TCaseClass> CheckCases<TCaseClass>(License centralServerLicenses, IEnumerable<TCaseClass> casesToCheck)
																		where TCaseClass : LicenseCase
		{
			List<TCaseClass> casesThatMatch = new List<TCaseClass>();

			LicenseStatusMask drsLicenseStatusMask = ToMask(centralServerLicenses.LicenseStatusDRS);
			LicenseStatusMask mrcLicenseStatusMask = ToMask(centralServerLicenses.LicenseStatusMRC);

			foreach (TCaseClass caseToCheck in casesToCheck)
			{
				// Any shared bit counts as a match, so a case mask of zero can never match. For
				// example, a DRS status of UsersCountExceeded overlaps UsersCountAtMaximum |
				// UsersCountExceeded, so drsMatches is true.
				bool drsMatches = ((drsLicenseStatusMask & caseToCheck.DrsConditionMask) != 0);
				bool mrcMatches = ((mrcLicenseStatusMask & caseToCheck.MrcConditionMask) != 0);
				bool bothMatch = drsMatches && mrcMatches;

				if (bothMatch)
				{
					casesThatMatch.Add(caseToCheck);
				}
			}

			return casesThatMatch;
		}

		/// <summary>
		/// Override texts come first, in case order. After them come the generic status messages,
		/// DRS before MRC.
		/// </summary>
		public static IEnumerable<string> ReportCentralServerLicensesViolation(License centralServerLicenses, IEnumerable<DisplayLicenseCase> casesToReport)
		{
			List<string> messages = new List<string>();

			IEnumerable<DisplayLicenseCase> specificCasesToReport = CheckCases(centralServerLicenses, casesToReport);

			bool drsCannotAddMessage = false;
			bool mrcCannotAddMessage = false;

			foreach (DisplayLicenseCase caseToReport in specificCasesToReport)
			{
				// The display flags from all matched cases without an override are OR-ed together.
				// This way each license type's status message is added once, however many cases
				// ask for it.
				if (string.IsNullOrEmpty(caseToReport.MessageOverride))
				{
					drsCannotAddMessage |= caseToReport.DrsDisplayMessage;
					mrcCannotAddMessage |= caseToReport.MrcDisplayMessage;
				}
				else
				{
					messages.Add(caseToReport.MessageOverride);
				}
			}

			if (drsCannotAddMessage)
			{
				messages.Add(LicenseStatusToMessage(centralServerLicenses,
						LicensedUser.UserLicenseType.DRS));
			}
			if (mrcCannotAddMessage)
			{
				messages.Add(LicenseStatusToMessage(centralServerLicenses,
						LicensedUser.UserLicenseType.MRC));
			}

			return messages;
		}

		/// <summary>
		/// Only three statuses have a message. Any other status throws NotSupportedException, so a
		/// display flag should only be set for a type whose status is one of these three.
		/// </summary>
		private static string LicenseStatusToMessage(LicenseStatus statusCode, LicenseInformation licenseInfo,
				LicensedUser.UserLicenseType userLicenseType)
		{
			string message = null;

			switch (statusCode)
			{
			case LicenseStatus.LicenseNotFound:
				message = FormNoLicenseMessage(userLicenseType);
				break;
			case LicenseStatus.UsersCountExceeded:
				// Only the exceeded case uses the license information and the per-type pattern.
				// The other two cases need only the display name.
				LicenseSettings settings = LicenseSettings.GetSettings(userLicenseType);
				message = FormDetailedLicenseExceededMessage(settings.LicenseExceededMessagePattern, licenseInfo,
						userLicenseType);
				break;
			case LicenseStatus.UsersCountAtMaximum:
				message = FormLicenseAtMaximumMessage(userLicenseType);
				break;
			default:
				throw new NotSupportedException();
			}

			return message;
		}
		/// <summary>
		/// Uses the type's getters to pick that type's status and information from the License,
		/// then delegates to the switch overload.
		/// </summary>
		private static string LicenseStatusToMessage(License centralServerLicenses,
				LicensedUser.UserLicenseType userLicenseType)
		{
			LicenseSettings settings = LicenseSettings.GetSettings(userLicenseType);
			LicenseStatus statusCode = settings.LicenseStatusGetter(centralServerLicenses);
			LicenseInformation licenseInfo = settings.LicenseInfoGetter(centralServerLicenses);
			string message = LicenseStatusToMessage(statusCode, licenseInfo, userLicenseType);
			return message;
		}
		public static string FormDetailedLicenseExceededMessage(string messagePattern, LicenseInformation licenseInfo,
				LicensedUser.UserLicenseType userLicenseType)
		{
			int maxEnabled = (int)licenseInfo.MaxEnabledUsers;
			int totalEnabled = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly, userLicenseType);
			// This value is not clamped, so it is negative when fewer users are enabled than
			// allowed. Example: 12 enabled and a maximum of 10 give the format arguments "12",
			// "10" and "2" at indexes 0, 1 and 2.
			int exceeding = totalEnabled - maxEnabled;

			string message = string.Format(messagePattern, totalEnabled.ToString(), maxEnabled.ToString(),
					exceeding.ToString());

			return message;
		}
		public static string FormNondetailedLicenseExceededMessage(
				LicensedUser.UserLicenseType userLicenseType)
		{
			LicenseSettings settings = LicenseSettings.GetSettings(userLicenseType);
			// The display name for the given type is passed as format argument 0.
			string message = string.Format(Resources.DWGUICODE_AS0_5, settings.LicenseDisplayName);

			return message;
		}

		public static string FormNoLicenseMessage(
				LicensedUser.UserLicenseType userLicenseType)
		{
			LicenseSettings settings = LicenseSettings.GetSettings(userLicenseType);
			string message = string.Format(Resources.DWGUICODE_AS0_6, settings.LicenseDisplayName);

			return message;
		}

		public static string FormLicenseAtMaximumMessage(
				LicensedUser.UserLicenseType userLicenseType)
		{
			LicenseSettings settings = LicenseSettings.GetSettings(userLicenseType);
			string message = string.Format(Resources.DWGUICODE_AS0_3, settings.LicenseDisplayName);

			return message;
		}

		/// <summary>
		/// Holds the per-type display name, exceeded-message pattern and property getters, so that
		/// the DRS and MRC paths can share one code path.
		/// </summary>
		private class LicenseSettings
		{
			private static readonly IDictionary<LicensedUser.UserLicenseType, LicenseHelper.LicenseSettings> settingsMap;

			private string licenseDisplayName;
			private string licenseExceededMessagePattern;
			private Func<License, LicenseInformation> licenseInfoGetter;
			private Func<License, LicenseStatus> licenseStatusGetter;

			static LicenseSettings()
			{
				// The map holds only DRS and MRC. Passing any other type to GetSettings throws
				// KeyNotFoundException from the dictionary indexer.
				settingsMap = new Dictionary<LicensedUser.UserLicenseType, LicenseHelper.LicenseSettings>(2);
				settingsMap.Add(LicensedUser.UserLicenseType.DRS, new LicenseHelper.LicenseSettings
												{
													licenseDisplayName = Resources.DWGUICODE_AS0_1,
													licenseExceededMessagePattern = Resources.DWGUICODE_OK0_105,
													licenseInfoGetter = (license => license.LicenseInformationDRS),
													licenseStatusGetter = (license => license.LicenseStatusDRS)
												}
								);
				settingsMap.Add(LicensedUser.UserLicenseType.MRC, new LicenseHelper.LicenseSettings
												{
													licenseDisplayName = Resources.DWGUICODE_AS0_2,
													licenseExceededMessagePattern = Resources.DWGUICODE_OK0_106,
													licenseInfoGetter = (license => license.LicenseInformationMRC),
													licenseStatusGetter = (license => license.LicenseStatusMRC)
												}
								);
			}

			public LicenseSettings()
			{ }

			public static LicenseSettings GetSettings(LicensedUser.UserLicenseType licenseType)
			{
				return settingsMap[licenseType];
			}

			public string LicenseDisplayName { get { return this.licenseDisplayName; } }
			public string LicenseExceededMessagePattern { get { return this.licenseExceededMessagePattern; } }
			public Func<License, LicenseInformation> LicenseInfoGetter { get { return this.licenseInfoGetter; } }
			public Func<License, LicenseStatus> LicenseStatusGetter { get { return this.licenseStatusGetter; } }
		}


		/// <summary>
		/// Predefined cases for use with ReportCentralServerLicensesViolation. Each list holds one
		/// case per license type, and each case turns off the display message for the other type.
		/// </summary>
		public static class CommonErrorReportingCases
		{
			private static readonly IEnumerable<DisplayLicenseCase> cannotAddUserToAnyLicense;
			private static readonly IEnumerable<DisplayLicenseCase> anyLicenseExceeded;

			public static IEnumerable<DisplayLicenseCase> CannotAddUserToAnyLicense
			{
				get
				{
					return cannotAddUserToAnyLicense;
				}
			}
			public static IEnumerable<DisplayLicenseCase> AnyLicenseExceeded
			{
				get
				{
					return anyLicenseExceeded;
				}
			}


			static CommonErrorReportingCases()
			{
				// Built once and shared. Every caller gets the same list instances, exposed as
				// IEnumerable.
				cannotAddUserToAnyLicense = CreateCannotAddUserToAnyLicense();
				anyLicenseExceeded = CreateAnyLicenseExceeded();
			}

			private static IEnumerable<DisplayLicenseCase> CreateCannotAddUserToAnyLicense()
			{
				List<DisplayLicenseCase> cases = new List<DisplayLicenseCase>(2)
				{
					new DisplayLicenseCase
					{
						// Matches when DRS is at or over its maximum, whatever the MRC mask Any
						// admits. Because MrcDisplayMessage is false, only the DRS side can ask
						// for a status message.
						DrsConditionMask = LicenseStatusMask.UsersCountAtMaximum |
											LicenseStatusMask.UsersCountExceeded,
						MrcConditionMask = LicenseStatusMask.Any,
						MrcDisplayMessage = false
					},

					new DisplayLicenseCase
					{
						DrsConditionMask = LicenseStatusMask.Any,
						MrcConditionMask = LicenseStatusMask.UsersCountAtMaximum |
											LicenseStatusMask.UsersCountExceeded,
						DrsDisplayMessage = false
					}
				};

				return cases;
			}

			private static IEnumerable<DisplayLicenseCase> CreateAnyLicenseExceeded()
			{
				List<DisplayLicenseCase> cases = new List<DisplayLicenseCase>(2)
				{
					new DisplayLicenseCase
					{
						// Narrower than the cannot-add cases: UsersCountAtMaximum alone does not
						// match, so only an actual overrun is reported.
						DrsConditionMask = LicenseStatusMask.UsersCountExceeded,
						MrcConditionMask = LicenseStatusMask.Any,
						MrcDisplayMessage = false
					},

					new DisplayLicenseCase
					{
						DrsConditionMask = LicenseStatusMask.Any,
						MrcConditionMask = LicenseStatusMask.UsersCountExceeded,
						DrsDisplayMessage = false
					}
				};

				return cases;
			}
		}

		public static class CommonCheckCases
		{
			private static readonly IEnumerable<LicenseCase> cannotAddUser;

			public static IEnumerable<LicenseCase> CannotAddUser
			{
				get
				{
					return cannotAddUser;
				}
			}


			static CommonCheckCases()
			{
				cannotAddUser = CreateCannotAddUser();
			}

			private static IEnumerable<LicenseCase> CreateCannotAddUser()
			{
				List<LicenseCase> cases = new List<LicenseCase>(1)
				{
					new LicenseCase
					{
						// A single case that needs both statuses to overlap CannotAddUser. Used
						// with AnyTrue, it is true only when the DRS side and the MRC side both
						// match.
						DrsConditionMask = LicenseStatusMask.CannotAddUser,
						MrcConditionMask = LicenseStatusMask.CannotAddUser
					}
				};

				return cases;
			}
		}
	}
}
