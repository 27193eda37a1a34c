/*
 * Holds shared role and group names, setting keys paired with default day counts, and a check for
 * whether a role name is a built-in role.
 */
using System;

namespace VelvaLor
{
	public static class Constants
	{
		public const string roleAdministrator   = "Administrator";
		public const string roleLicenseManager  = "LicenseManager";
		public const string roleBackupOperator  = "BackupOperator";
		public const string roleControl			= "SystemManager";
		public const string roleOperator		= "Operator";
		public const string groupEveryone       = "Everyone";
		public const string groupSysAdmin       = "$SYSADMIN$";
		public const string groupUsers          = "Users";
		public const string groupAdministrators = "Administrators";

		public const string msgAncestorGSO      = "GSO Setting of Object Ancestor Folders";
		
		/// <summary>
		/// Each keep-days key is followed by its default number of days: 30 for internal events,
		/// 365 for user events.
		/// </summary>
		public const string systemEventKeepDays = "INTERNAL_EVENT_KEEP_DAYS";
		public const int defaultSystemEventKeepDays = 30;
		public const string userEventKeepDays = "USER_EVENT_KEEP_DAYS";
		public const int defaultUserEventKeepDays = 365;
		
		/// <summary>
		/// Compares ignoring case, so "administrator" matches; four roles count, and Operator is
		/// not among them. A null role matches none and returns false.
		/// </summary>
		public static bool IsBuiltInRole(string role)
		{
			if (string.Compare(role, roleAdministrator, true) == 0)
				return true;
			if (string.Compare(role, roleLicenseManager, true) == 0)
				return true;
			if (string.Compare(role, roleBackupOperator, true) == 0)
				return true;
			if (string.Compare(role, roleControl, true) == 0)
				return true;
			return false;
		}
	}
}
