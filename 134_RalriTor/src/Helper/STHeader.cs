using GarroLia;
using System;

namespace RalriTor.Helper {
    public class STHeader {
        public DateTime create_time_utc { get; set; }
        public string create_user { get; set; }
		public string create_machine { get; set; }
		public string create_domain { get; set; }

		public string Owner {
			get {
				if (string.IsNullOrEmpty(this.create_domain) || create_user.IndexOf('@') >= 0) {
					return create_user;
				} else {
					return this.create_domain + "\\" + this.create_user;
				}
			}
		}

		public DateTime modify_time_utc { get; set; }
        public string modify_user { get; set; }
		public string modify_machine { get; set; }
		public string modify_domain { get; set; }

		public string md5_checksum { get; set; }

		// a new record stamped by the current user (callers in 069_CalneNia and 071_PririTra)
		public void Initialize() { Initialize(true); }

		public void Initialize(bool bAddNew, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) {
			string modify_user, modify_domain;
			if (string.IsNullOrEmpty(auditUser?.user)) {
				modify_user = System.Environment.UserName;
				modify_domain = System.Environment.UserDomainName;
			} else {
				// Splits at the first backslash, so "CORP\jo" gives domain "CORP" and user "jo".
				// Without a backslash the domain is stored as null.
				var n = auditUser.user.IndexOf('\\');
				if (n >= 0) {
					modify_domain = auditUser.user.Substring(0, n);
					modify_user = auditUser.user.Substring(n+1);
				} else {
					modify_user = auditUser.user;
					modify_domain = null;
				}
			}

			string modify_machine;
			if (string.IsNullOrEmpty(auditUser?.workstation)) {
				modify_machine = System.Environment.MachineName;
			} else {
				modify_machine = auditUser.workstation;
			}

			// The modify time is left alone only for an existing record with bNoUpdateMTime set.
			// In that case the create-time copy below would take the older modify time.
			if (bAddNew || !bNoUpdateMTime)
				this.modify_time_utc = DateTime.UtcNow;
			this.modify_user = modify_user;
			this.modify_machine = modify_machine;
			this.modify_domain = modify_domain;

			// On this branch the create fields mirror the modify fields just set, so a new record
			// starts with identical create and modify stamps. newOwner is considered only for
			// existing records that already have a creator.
			if (bAddNew || string.IsNullOrEmpty(this.create_user)) {
				this.create_time_utc = this.modify_time_utc;
				this.create_user = this.modify_user;
				this.create_machine = this.modify_machine;
				this.create_domain = this.modify_domain;
			} else if (!string.IsNullOrEmpty(auditUser?.newOwner)) {
				var n = auditUser.newOwner.IndexOf('\\');
				if (n >= 0) {
					this.create_domain = auditUser.newOwner.Substring(0, n);
					this.create_user = auditUser.newOwner.Substring(n + 1);
				} else {
					this.create_user = auditUser.newOwner;
					this.create_domain = null;
				}
			}
		}

		public static string GetOwner( string create_domain, string create_user ) {
			if (string.IsNullOrEmpty(create_domain) || create_user.IndexOf('@') >= 0) {
				return create_user;
			} else {
				return create_domain + "\\" + create_user;
			}
		}
	}
}
