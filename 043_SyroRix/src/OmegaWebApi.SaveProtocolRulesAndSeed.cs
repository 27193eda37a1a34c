/*
 * Saves SMTP, POP and IMAP protocol rules by name, either inserting a new rule record or
 * overwriting the stored one, and seeds the rule tables. Each save method opens its own context
 * through RenvaVel_COPIA.GetDbContext and looks up any rule of any type under the same name. It
 * refuses a duplicate when insert is true, and it refuses a stored record of a different rule
 * type. It then either copies the rule's fields onto the stored record through
 * RenvaVel_COPIA.Update, or builds a new table object and passes it to RenvaVel_COPIA.Add. The
 * three savers follow the same steps and differ only in their protocol-specific fields.
 */
using System;
using DrareVel;
using GarroLia;
using RalriTor;
using TellaVo;
using CyriVio;
using SolteRen;
using RenvaVelMarshal;
using WeltaRo.Models;
using WeltaRo;

namespace SyroRix
{
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
		/// <summary>
		/// Returns the uuid of the stored rule: the existing record's uuid on update, the new
		/// object's uuid on insert. With insert false the call works as an upsert, so a name not
		/// yet stored still creates a record; with insert true any stored rule with that name
		/// throws. SMTP rules also carry Helo and AllowUseExtension, and the update and insert
		/// branches must assign the same fields or the two paths store different rules.
		/// </summary>
		private System.Guid SaveSMTPProtocolRule (OmegaSDKRuleSMTPProtocol rule, bool insert, OmegaDbAuditUser auditUser)
		{
			// The context is disposed in the finally block below, whichever branch returns or
			// throws.
			WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				OmegaSDKRuleTable dr;

				try {
					// The lookup returns the base rule type, so a name held by any kind of rule is
					// found here, not only an SMTP one.
					dr = ctx.GetRuleByName (rule.name);
				}
				catch {
					throw;
				}

				if (insert && dr != null)
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);

				if (dr != null) {
					// A name already held by a rule of another kind is rejected rather than
					// updated.
					if (!(dr is OmegaSDKRuleSMTPProtocolTable))
						throw new MyUserException ("Rule type does not match existing record");

					// The lambda runs on the record that the name predicate selects. A result of
					// zero or less means nothing was written and is reported as a failure. The
					// audit user is resolved again for this call.
					if (RenvaVel_COPIA.Update<OmegaSDKRuleSMTPProtocolTable, OmegaSDKRuleTable> (ctx, (_, rc) => {
						rc.AssignOmegaRuleBaseTable (rule);		
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.SavePredictorOnly = rule.SavePredictorOnly;
						rc.Fina = rule.Fina;
						rc.Logon = rule.Logon;
						// A null or empty password is stored as an empty string. Any other value
						// goes to EncryptOrDecryptPassword together with the logon and the flag
						// true, so the stored value depends on both and is rebuilt on every save.
						rc.Password = string.IsNullOrEmpty (rule.Password) ? string.Empty : DrareVel.Utilities.EncryptOrDecryptPassword (rule.Logon, rule.Password, true);
						rc.Port = rule.Port;
						rc.AuthMode = rule.AuthMode;
						rc.SSLMode = rule.SSLMode;
						rc.Helo = rule.Helo;
						rc.AllowUseExtension = rule.AllowUseExtension;
					}, m => m.name == rule.name, GetDbAuditUser (auditUser), false) <= 0)
						throw new MyUserException ("Failed to update rule definition");

					// The lambda never assigns uuid, so the uuid read before the update is the one
					// returned.
					return dr.uuid;
				} else {
					// Only name is set in the initializer. uuid is read back after Add, so any
					// value Add assigns is the one returned.
					OmegaSDKRuleSMTPProtocolTable r = new OmegaSDKRuleSMTPProtocolTable {
						name = rule.name,
					};
					r.AssignOmegaRuleBaseTable (rule);
					r.low = rule.low;
					r.medium = rule.medium;
					r.critical = rule.critical;
					r.SavePredictorOnly = rule.SavePredictorOnly;
					r.Fina = rule.Fina;
					r.Logon = rule.Logon;
					r.Password = string.IsNullOrEmpty (rule.Password) ? string.Empty : DrareVel.Utilities.EncryptOrDecryptPassword (rule.Logon, rule.Password, true);
					r.Port = rule.Port;
					r.AuthMode = rule.AuthMode;
					r.SSLMode = rule.SSLMode;
					r.Helo = rule.Helo;
					r.AllowUseExtension = rule.AllowUseExtension;

					// Add's result is checked like Update's: zero or less is reported as a failed
					// insert.
					if (RenvaVel_COPIA.Add (ctx, r, GetDbAuditUser (auditUser)) <= 0)
						throw new MyUserException ("Failed to insert new rule definition");

					return r.uuid;
				}
			}
			finally {
				if (ctx != null)
					ctx.Dispose ();
			}
		}

		/// <summary>
		/// Same steps as the SMTP saver. POP rules set only the shared logon, password, port,
		/// authentication and SSL fields.
		/// </summary>
		private System.Guid SavePOPProtocolRule (OmegaSDKRulePOPProtocol rule, bool insert, OmegaDbAuditUser auditUser)
		{
			WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				OmegaSDKRuleTable dr;

				try {
					dr = ctx.GetRuleByName (rule.name);
				}
				catch {
					throw;
				}

				if (insert && dr != null)
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);

				if (dr != null) {
					if (!(dr is OmegaSDKRulePOPProtocolTable))
						throw new MyUserException ("Rule type does not match existing record");

					if (RenvaVel_COPIA.Update<OmegaSDKRulePOPProtocolTable, OmegaSDKRuleTable> (ctx, (_, rc) => {
						rc.AssignOmegaRuleBaseTable (rule);		
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.SavePredictorOnly = rule.SavePredictorOnly;
						rc.Fina = rule.Fina;
						rc.Logon = rule.Logon;
						rc.Password = string.IsNullOrEmpty (rule.Password) ? string.Empty : DrareVel.Utilities.EncryptOrDecryptPassword (rule.Logon, rule.Password, true);
						rc.Port = rule.Port;
						rc.AuthMode = rule.AuthMode;
						rc.SSLMode = rule.SSLMode;
					}, m => m.name == rule.name, GetDbAuditUser (auditUser), false) <= 0)
						throw new MyUserException ("Failed to update rule definition");

					return dr.uuid;
				} else {
					OmegaSDKRulePOPProtocolTable r = new OmegaSDKRulePOPProtocolTable {
						name = rule.name,
					};
					r.AssignOmegaRuleBaseTable (rule);
					r.low = rule.low;
					r.medium = rule.medium;
					r.critical = rule.critical;
					r.SavePredictorOnly = rule.SavePredictorOnly;
					r.Fina = rule.Fina;
					r.Logon = rule.Logon;
					r.Password = string.IsNullOrEmpty (rule.Password) ? string.Empty : DrareVel.Utilities.EncryptOrDecryptPassword (rule.Logon, rule.Password, true);
					r.Port = rule.Port;
					r.AuthMode = rule.AuthMode;
					r.SSLMode = rule.SSLMode;

					if (RenvaVel_COPIA.Add (ctx, r, GetDbAuditUser (auditUser)) <= 0)
						throw new MyUserException ("Failed to insert new rule definition");

					return r.uuid;
				}
			}
			finally {
				if (ctx != null)
					ctx.Dispose ();
			}
		}

		/// <summary>
		/// Same steps as the SMTP saver. IMAP rules add Mailbox and have no Helo or
		/// AllowUseExtension.
		/// </summary>
		private System.Guid SaveIMAPProtocolRule (OmegaSDKRuleIMAPProtocol rule, bool insert, OmegaDbAuditUser auditUser)
		{
			WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				OmegaSDKRuleTable dr;

				try {
					dr = ctx.GetRuleByName (rule.name);
				}
				catch {
					throw;
				}

				if (insert && dr != null)
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);

				if (dr != null) {
					if (!(dr is OmegaSDKRuleIMAPProtocolTable))
						throw new MyUserException ("Rule type does not match existing record");

					if (RenvaVel_COPIA.Update<OmegaSDKRuleIMAPProtocolTable, OmegaSDKRuleTable> (ctx, (_, rc) => {
						rc.AssignOmegaRuleBaseTable (rule);		
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.SavePredictorOnly = rule.SavePredictorOnly;
						rc.Fina = rule.Fina;
						rc.Logon = rule.Logon;
						rc.Password = string.IsNullOrEmpty (rule.Password) ? string.Empty : DrareVel.Utilities.EncryptOrDecryptPassword (rule.Logon, rule.Password, true);
						rc.Port = rule.Port;
						rc.AuthMode = rule.AuthMode;
						rc.SSLMode = rule.SSLMode;
						// Mailbox is assigned in both branches, so a new IMAP field needs the same
						// pair of assignments.
						rc.Mailbox = rule.Mailbox;
					}, m => m.name == rule.name, GetDbAuditUser (auditUser), false) <= 0)
						throw new MyUserException ("Failed to update rule definition");

					return dr.uuid;
				} else {
					OmegaSDKRuleIMAPProtocolTable r = new OmegaSDKRuleIMAPProtocolTable {
						name = rule.name,
					};
					r.AssignOmegaRuleBaseTable (rule);
					r.low = rule.low;
					r.medium = rule.medium;
					r.critical = rule.critical;
					r.SavePredictorOnly = rule.SavePredictorOnly;
					r.Fina = rule.Fina;
					r.Logon = rule.Logon;
					r.Password = string.IsNullOrEmpty (rule.Password) ? string.Empty : DrareVel.Utilities.EncryptOrDecryptPassword (rule.Logon, rule.Password, true);
					r.Port = rule.Port;
					r.AuthMode = rule.AuthMode;
					r.SSLMode = rule.SSLMode;
					r.Mailbox = rule.Mailbox;

					if (RenvaVel_COPIA.Add (ctx, r, GetDbAuditUser (auditUser)) <= 0)
						throw new MyUserException ("Failed to insert new rule definition");

					return r.uuid;
				}
			}
			finally {
				if (ctx != null)
					ctx.Dispose ();
			}
		}

		/// <summary>
		/// Calls SeedOneTable once per listed rule table type, in this order, passing the type's
		/// short name and the same bFresh flag each time; the protocol rule types saved above come
		/// last.
		/// </summary>
		public void SeedDatabase (bool bFresh)
		{
			SeedOneTable<OmegaSDKRuleServiceTable>("Service", bFresh);
			SeedOneTable<OmegaSDKRulePerfTable>("Perf", bFresh);
			SeedOneTable<OmegaSDKRulePSTable>("PS", bFresh);
			SeedOneTable<OmegaSDKRuleMailFlowTestTable>("MailFlowTest", bFresh);
			SeedOneTable<OmegaSDKRuleOutlookMAPIConnectivityTable>("OutlookMAPIConnectivity", bFresh);
			SeedOneTable<OmegaSDKRuleExchangeWebServiceTable>("ExchangeWebService", bFresh);
			SeedOneTable<OmegaSDKRuleExchangeBaselineServiceHealthTable>("ExchangeBaselineServiceHealth", bFresh);

			SeedOneTable<OmegaSDKRuleExchangeTransportQueueTable>("ExchangeTransportQueue", bFresh);
			SeedOneTable<OmegaSDKRuleExchangeTransportConnectorTable>("ExchangeTransportConnector", bFresh);
			SeedOneTable<OmegaSDKRuleInformationStorageMailboxDatabaseTable>("InformationStorageMailboxDatabase", bFresh);
			SeedOneTable<OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable>("InformationStorageMailboxDatabaseStatus", bFresh);
			SeedOneTable<OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>("InformationStoragePublicFolderDatabase", bFresh);
			SeedOneTable<OmegaSDKRuleMailboxSizeLimitTable>("MailboxSizeLimit", bFresh);
			SeedOneTable<OmegaSDKRuleMailboxMessageCountTable>("MailboxMessageCount", bFresh);
			SeedOneTable<OmegaSDKRuleMailboxInactiveMailboxTable>("MailboxInactiveMailbox", bFresh);
			SeedOneTable<OmegaSDKRuleMailboxInactiveMailboxUserTable>("MailboxInactiveMailboxUser", bFresh);
			SeedOneTable<OmegaSDKRuleMailboxQuotaTable>("MailboxQuota", bFresh);
			SeedOneTable<OmegaSDKRuleSMTPProtocolTable>("SMTPProtocol", bFresh);
			SeedOneTable<OmegaSDKRulePOPProtocolTable>("POPProtocol", bFresh);
			SeedOneTable<OmegaSDKRuleIMAPProtocolTable>("IMAPProtocol", bFresh);
		}
	}
}
