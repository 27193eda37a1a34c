/*
 * Five private routines save SQL query, SQL logon, SQL job, concurrent user and SQL lock rules by
 * copying an incoming rule object onto its table entity. They share one flow. Each opens a context
 * from the caller's audit user, looks the rule up by name, and rejects a duplicate on insert or a
 * record of another rule kind. It then either updates the row matching the name through a
 * field-copy callback or builds and adds a new entity. Each returns the stored record's uuid and
 * reports any failure as a MyUserException.
 */
using System;
using DrareVel;
using BrireVia;
using TellaVo;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA;
using PelvatraOmegaforSQLServer_DATA.Models;
using PelsaLio;
using QuaveDex;
using Omega_SQL_Server = TaltaDex.PelvatraOmegaforSQLServer_COPIA;

namespace MelteBex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
	/// <summary>
	/// Saves a SQL query rule with its statement, comparison, attachment and row-change options.
	/// With insert false and no record of that name, control reaches the else branch and a new rule
	/// is added.
	/// </summary>
	private Guid  SaveSQLQueryRule(OmegaSDKRuleSQLQuery rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
	{

	    // The lookup and the write both run through this one context, which is disposed when the
	    // block ends.
	    using (var ctx = Omega_SQL_Server.GetDbContext(GetDbAuditUser(auditUser)))
	    {
		RalriTor.OmegaSDKRuleTable jRule = null;

		try
		{
		    // The result is typed as the base rule table. Null means no rule of any kind holds
		    // this name.
		    jRule = ctx.GetRuleByName(rule.name);
		}
		catch
		{
		    throw;
		}
		if (insert == true && jRule != null)
		    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

		if (jRule != null)
		{
		    // This check stops an update from rewriting a row that belongs to another rule kind
		    // under the same name.
		    if (!(jRule is OmegaSDKRuleSQLQueryTable))
			throw new MyUserException("Rule type does not match existing record");

		    // The name predicate picks the row to change, so the rule's name itself is never
		    // rewritten by this callback.
		    if (Omega_SQL_Server.Update<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLQueryTable, RalriTor.OmegaSDKRuleTable>(ctx, (dc, e) =>
		    {
			// Every field set in this callback is also set in the insert branch. The two lists
			// must change together when a query-rule field is added.
			e.AssignOmegaRuleBaseTable(rule);

			e.StatementToExecute = rule.StatementToExecute;
			e.SQLTimeout = rule.SQLTimeout;
			e.SQLDatabaseName = rule.SQLDatabaseName;
			e.SQLServerInstanceName = rule.SQLServerInstanceName;
			e.CheckOption = rule.CheckOption;
			e.ComparisonColumn = rule.ComparisonColumn;
			e.ExecuteOption = rule.ExecuteOption;
			e.PerfColumn = rule.PerfColumn;
			e.RuleCondition = rule.RuleCondition;
			e.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
			e.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
			e.IncludeCompleteQueryResult = rule.IncludeCompleteQueryResult;
			e.SaveFirstRow = rule.SaveFirstRow;
			e.ShowQueryInResult = rule.ShowQueryInResult;
			e.ShowResultInTabularFormat = rule.ShowResultInTabularFormat;
			e.Object = rule.Object;
			e.Counter = rule.Counter;
			e.Instance = rule.Instance;
			e.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
			// AttachCSV, AttachFileName and AttachLimitMB are stored exactly as sent. No limit or
			// file name check is made here.
			e.AttachCSV = rule.AttachCSV;
			e.AttachFileName = rule.AttachFileName;
			e.AttachLimitMB = rule.AttachLimitMB;
			e.IgnoreNewRow = rule.IgnoreNewRow;
			e.IgnoreRemovedRow = rule.IgnoreRemovedRow;
			e.IgnoreChangedRow = rule.IgnoreChangedRow;
			e.IgnoreEmptyResult = rule.IgnoreEmptyResult;
		    }, e => e.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");

		    // A result of zero or less from Update has already thrown, so reaching here means the
		    // row was changed.
		    return jRule.uuid;

		}
		else
		{

		    // Only the name is set in the initializer. All other values are copied below in the
		    // same order as in the update callback.
		    var me = new OmegaSDKRuleSQLQueryTable { name = rule.name };

		    me.AssignOmegaRuleBaseTable(rule);

		    me.StatementToExecute = rule.StatementToExecute;
		    me.SQLTimeout = rule.SQLTimeout;
		    me.SQLDatabaseName = rule.SQLDatabaseName;
		    me.SQLServerInstanceName = rule.SQLServerInstanceName;
		    me.CheckOption = rule.CheckOption;
		    me.ComparisonColumn = rule.ComparisonColumn;
		    me.ExecuteOption = rule.ExecuteOption;
		    me.PerfColumn = rule.PerfColumn;
		    me.RuleCondition = rule.RuleCondition;
		    me.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
		    me.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
		    me.IncludeCompleteQueryResult = rule.IncludeCompleteQueryResult;
		    me.SaveFirstRow = rule.SaveFirstRow;
		    me.ShowQueryInResult = rule.ShowQueryInResult;
		    me.ShowResultInTabularFormat = rule.ShowResultInTabularFormat;
		    me.Object = rule.Object;
		    me.Counter = rule.Counter;
		    me.Instance = rule.Instance;
		    me.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
		    me.AttachCSV = rule.AttachCSV;
		    me.AttachFileName = rule.AttachFileName;
		    me.AttachLimitMB = rule.AttachLimitMB;
		    me.IgnoreNewRow = rule.IgnoreNewRow;
		    me.IgnoreRemovedRow = rule.IgnoreRemovedRow;
		    me.IgnoreChangedRow = rule.IgnoreChangedRow;
		    me.IgnoreEmptyResult = rule.IgnoreEmptyResult;

		    // Add returning zero or less means nothing was stored and is reported as a user-facing
		    // failure.
		    if (Omega_SQL_Server.Add<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLQueryTable>(ctx, me, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

		    return me.uuid;
		}
	    }

	}

	/// <summary>
	/// Saves a SQL logon rule. Beyond the base fields it carries only the instance name, timeout
	/// and instance exclusions. The duplicate, type and row-count checks match the query rule
	/// routine.
	/// </summary>
	private Guid SaveSQLLogonRule(OmegaSDKRuleSQLLogon rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
	{

	    using (var ctx = Omega_SQL_Server.GetDbContext(GetDbAuditUser(auditUser)))
	    {
		RalriTor.OmegaSDKRuleTable jRule = null;

		try
		{
		    jRule = ctx.GetRuleByName(rule.name);
		}
		catch
		{
		    throw;
		}
		if (insert == true && jRule != null)
		    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

		if (jRule != null)
		{
		    if (!(jRule is OmegaSDKRuleSQLLogonTable))
			throw new MyUserException("Rule type does not match existing record");


		    // Only three logon fields follow the base copy. A new logon field must be added both
		    // here and in the insert branch.
		    if (Omega_SQL_Server.Update<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLLogonTable, RalriTor.OmegaSDKRuleTable>(ctx, (dc, e) =>
		    {
			e.AssignOmegaRuleBaseTable(rule);

			e.SQLServerInstanceName = rule.SQLServerInstanceName;
			e.SQLTimeout = rule.SQLTimeout;
			e.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
		    }, e => e.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");

		    // The uuid of the record found by name is returned unchanged.
		    return jRule.uuid;

		}
		else
		{

		    // No logon rule of this name exists here, so a new entity is built even when insert
		    // was false.
		    var me = new OmegaSDKRuleSQLLogonTable { name = rule.name };

		    me.AssignOmegaRuleBaseTable(rule);


		    me.SQLServerInstanceName = rule.SQLServerInstanceName;
		    me.SQLTimeout = rule.SQLTimeout;
		    me.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

		    if (Omega_SQL_Server.Add<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLLogonTable>(ctx, me, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

		    return me.uuid;
		}
	    }   
	}   

	/// <summary>
	/// Saves a SQL job rule. Its fields choose the job name, which job outcomes to check, and the
	/// last-run and running-time limits.
	/// </summary>
	private Guid  SaveSQLJobRule(OmegaSDKRuleSQLJob rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
	{
	    using (var ctx = Omega_SQL_Server.GetDbContext(GetDbAuditUser(auditUser)))
	    {
		RalriTor.OmegaSDKRuleTable jRule = null;

		try
		{
		    jRule = ctx.GetRuleByName(rule.name);
		}
		catch
		{
		    throw;
		}
		if (insert == true && jRule != null)
		    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

		if (jRule != null)
		{
		    if (!(jRule is OmegaSDKRuleSQLJobTable))
			throw new MyUserException("Rule type does not match existing record");


		    if (Omega_SQL_Server.Update<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLJobTable, RalriTor.OmegaSDKRuleTable>(ctx, (dc, e) =>
		    {
			e.AssignOmegaRuleBaseTable(rule);

			// Copies the job settings in the same order as the insert branch.
			e.SQLJobName = rule.SQLJobName;
			e.CheckFailedJobs = rule.CheckFailedJobs;
			e.SQLServerInstanceName = rule.SQLServerInstanceName;
			e.SQLTimeout = rule.SQLTimeout;
			e.CheckCancelledJobs = rule.CheckCancelledJobs;
			e.CheckUnknownJobs = rule.CheckUnknownJobs;
			e.CheckSucceededJobs = rule.CheckSucceededJobs;
			e.CheckProgressingJobs = rule.CheckProgressingJobs;
			e.IgnoreJobLastRunTime = rule.IgnoreJobLastRunTime;
			e.LastRunTimeType = rule.LastRunTimeType;
			e.LastRunTimeTypeValue = rule.LastRunTimeTypeValue;
			e.LastRunTimeTypeUnit = rule.LastRunTimeTypeUnit;
			e.CheckJobIsRunning = rule.CheckJobIsRunning;
			// JobRunningHours and JobRunningMinutes are stored as two separate values. They are
			// not combined or range-checked, so for example 0 hours and 90 minutes is kept as
			// sent.
			e.JobRunningHours = rule.JobRunningHours;
			e.JobRunningMinutes = rule.JobRunningMinutes;
			e.SaveSLA = rule.SaveSLA;
			e.ExcludeDisabledJobs = rule.ExcludeDisabledJobs;
			e.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
			e.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
			// RuleBrakingCondition is copied as given, with no check against the outcome flags
			// above.
			e.RuleBrakingCondition = rule.RuleBrakingCondition;
			e.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
		    }, e => e.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");


		    // Returns the uuid read before the update.
		    return jRule.uuid;

		}
		else
		{

		    // Builds the new job rule entity; every job field below mirrors the update callback
		    // one for one.
		    var me = new OmegaSDKRuleSQLJobTable { name = rule.name };

		    me.AssignOmegaRuleBaseTable(rule);

		    me.SQLJobName = rule.SQLJobName;
		    me.CheckFailedJobs = rule.CheckFailedJobs;
		    me.SQLServerInstanceName = rule.SQLServerInstanceName;
		    me.SQLTimeout = rule.SQLTimeout;
		    me.CheckCancelledJobs = rule.CheckCancelledJobs;
		    me.CheckUnknownJobs = rule.CheckUnknownJobs;
		    me.CheckSucceededJobs = rule.CheckSucceededJobs;
		    me.CheckProgressingJobs = rule.CheckProgressingJobs;
		    me.IgnoreJobLastRunTime = rule.IgnoreJobLastRunTime;
		    me.LastRunTimeType = rule.LastRunTimeType;
		    me.LastRunTimeTypeValue = rule.LastRunTimeTypeValue;
		    me.LastRunTimeTypeUnit = rule.LastRunTimeTypeUnit;
		    me.CheckJobIsRunning = rule.CheckJobIsRunning;
		    me.JobRunningHours = rule.JobRunningHours;
		    me.JobRunningMinutes = rule.JobRunningMinutes;
		    me.SaveSLA = rule.SaveSLA;
		    me.ExcludeDisabledJobs = rule.ExcludeDisabledJobs;
		    me.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
		    me.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
		    me.RuleBrakingCondition = rule.RuleBrakingCondition;
		    me.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

		    // A zero or negative count from Add ends the save with a failure and no uuid.
		    if (Omega_SQL_Server.Add<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLJobTable>(ctx, me, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

		    return me.uuid;
		}
	    }
	}

	/// <summary>
	/// Saves a concurrent user rule with low, medium and critical levels, plus database selection
	/// and performance data options.
	/// </summary>
	private Guid SaveConcurrentUserRule(OmegaSDKRuleConcurrentUser rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
	{
	    using (var ctx = Omega_SQL_Server.GetDbContext(GetDbAuditUser(auditUser)))
	    {
		RalriTor.OmegaSDKRuleTable jRule = null;

		try
		{
		    jRule = ctx.GetRuleByName(rule.name);
		}
		catch
		{
		    throw;
		}
		if (insert == true && jRule != null)
		    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

		if (jRule != null)
		{
		    if (!(jRule is OmegaSDKRuleConcurrentUserTable))
			throw new MyUserException("Rule type does not match existing record");

		    if (Omega_SQL_Server.Update<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleConcurrentUserTable, RalriTor.OmegaSDKRuleTable>(ctx, (dc, e) =>
		    {
			e.AssignOmegaRuleBaseTable(rule);

			// The three levels are copied unchecked. Nothing here requires low to be below medium,
			// or medium below critical.
			e.low = rule.low;
			e.medium = rule.medium;
			e.critical = rule.critical;
			e.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
			e.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
			e.SQLTimeout = rule.SQLTimeout;
			e.SQLDatabaseName = rule.SQLDatabaseName;
			e.SQLServerInstanceName = rule.SQLServerInstanceName;
			e.DatabaseOption = rule.DatabaseOption;
			// CheckIndividualDBSpace is this rule's database option. The lock rule uses
			// CheckIndividualDB instead.
			e.CheckIndividualDBSpace = rule.CheckIndividualDBSpace;
			e.ExcludeSumOfDB = rule.ExcludeSumOfDB;
			e.SaveIndividualPerfData = rule.SaveIndividualPerfData;
			e.SavePredictorOnly = rule.SavePredictorOnly;
			e.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
		    }, e => e.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");


		    // The found record's uuid is returned after a successful update.
		    return jRule.uuid;

		}
		else
		{
		    // The insert path copies the same fourteen type-specific fields as the update
		    // callback.
		    var me = new OmegaSDKRuleConcurrentUserTable { name = rule.name };

		    me.AssignOmegaRuleBaseTable(rule);

		    me.low = rule.low;
		    me.medium = rule.medium;
		    me.critical = rule.critical;
		    me.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
		    me.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
		    me.SQLTimeout = rule.SQLTimeout;
		    me.SQLDatabaseName = rule.SQLDatabaseName;
		    me.SQLServerInstanceName = rule.SQLServerInstanceName;
		    me.DatabaseOption = rule.DatabaseOption;
		    me.CheckIndividualDBSpace = rule.CheckIndividualDBSpace;
		    me.ExcludeSumOfDB = rule.ExcludeSumOfDB;
		    me.SaveIndividualPerfData = rule.SaveIndividualPerfData;
		    me.SavePredictorOnly = rule.SavePredictorOnly;
		    me.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;


		    if (Omega_SQL_Server.Add<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleConcurrentUserTable>(ctx, me, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

		    return me.uuid;
		}
	    }
	}


	/// <summary>
	/// Saves a SQL lock rule. Its fields match the concurrent user rule, except that
	/// CheckIndividualDB replaces CheckIndividualDBSpace and ExclsiveLocks is added.
	/// </summary>
	private Guid SaveSQLLockRule(OmegaSDKRuleSQLLock rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
	{
	    using (var ctx = Omega_SQL_Server.GetDbContext(GetDbAuditUser(auditUser)))
	    {
		RalriTor.OmegaSDKRuleTable jRule = null;

		try
		{
		    jRule = ctx.GetRuleByName(rule.name);
		}
		catch
		{
		    throw;
		}
		if (insert == true && jRule != null)
		    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

		if (jRule != null)
		{
		    if (!(jRule is OmegaSDKRuleSQLLockTable))
			throw new MyUserException("Rule type does not match existing record");

		    if (Omega_SQL_Server.Update<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLLockTable, RalriTor.OmegaSDKRuleTable>(ctx, (dc, e) =>
		    {
			// Base fields first, then the lock fields, kept in step with the insert branch.
			e.AssignOmegaRuleBaseTable(rule);

			e.low = rule.low;
			e.medium = rule.medium;
			e.critical = rule.critical;
			e.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
			e.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
			e.SQLTimeout = rule.SQLTimeout;
			e.SQLDatabaseName = rule.SQLDatabaseName;
			e.SQLServerInstanceName = rule.SQLServerInstanceName;
			e.DatabaseOption = rule.DatabaseOption;
			e.CheckIndividualDB = rule.CheckIndividualDB;
			e.ExcludeSumOfDB = rule.ExcludeSumOfDB;
			e.SaveIndividualPerfData = rule.SaveIndividualPerfData;
			e.SavePredictorOnly = rule.SavePredictorOnly;
			// ExclsiveLocks is the one field this rule has beyond the shared level and database
			// fields. It is set on both paths.
			e.ExclsiveLocks = rule.ExclsiveLocks;
			e.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
		    }, e => e.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");

		    return jRule.uuid;

		}
		else
		{

		    // Reached whenever no rule holds this name, so a lock rule is created.
		    var me = new OmegaSDKRuleSQLLockTable { name = rule.name };

		    me.AssignOmegaRuleBaseTable(rule);

		    me.low = rule.low;
		    me.medium = rule.medium;
		    me.critical = rule.critical;
		    me.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
		    me.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
		    me.SQLTimeout = rule.SQLTimeout;
		    me.SQLDatabaseName = rule.SQLDatabaseName;
		    me.SQLServerInstanceName = rule.SQLServerInstanceName;
		    me.DatabaseOption = rule.DatabaseOption;
		    me.CheckIndividualDB = rule.CheckIndividualDB;
		    me.ExcludeSumOfDB = rule.ExcludeSumOfDB;
		    me.SaveIndividualPerfData = rule.SaveIndividualPerfData;
		    me.SavePredictorOnly = rule.SavePredictorOnly;
		    me.ExclsiveLocks = rule.ExclsiveLocks;
		    me.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

		    // A count of zero or less from Add is raised as a failure to insert.
		    if (Omega_SQL_Server.Add<PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleSQLLockTable>(ctx, me, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

		    return me.uuid;
		}
	    }
	}
    }
}
