/*
 * Hands report scripts one object for building rows in a DataTable, reading run parameters and the
 * UTC time window, and running PowerShell against named nodes. Callers stage values with
 * SetColumnValue and commit them with AddReportRow, which adds any missing column on first use.
 * Each Run*PS method looks the node up by name, connects a runspace to the matching service, runs
 * the script through RunPSHelper and disconnects in a finally block. RunPSHelper raises
 * MyUserException on a timeout, a failed pipeline or any error record. DisplayAdhocData and
 * SortReportRow can replace the table field with a new table, so callers must read it again
 * afterwards.
 */
using log4net;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using GarroLia;
using DrareVel;

using TelbeTia;
using ElsaLia;

using NorviRa;
using BelvaNix;
using PelreVel;
using JalroRio;
using QuaroVia.Models;
using QuaroVia;

using AOF_DATA;
using AOF_DATA.Models;
using AOF_DAL;

using Newtonsoft.Json;

namespace AlriRio
{
    public class PSPlayer
    {
        /// <summary>
        /// One logger for every instance, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so SQL settings loaded by GetCMDBXEntity in one instance are reused by all later
        /// instances in the process.
        /// </summary>
        public static SQLDbCfgInfo g_Shared_SQLDbCfgInfo = new SQLDbCfgInfo();

        /// <summary>
        /// Set by RunPSHelper when its timeout fires. It is instance state, so concurrent script
        /// runs on one PSPlayer would share it.
        /// </summary>
        bool bCancelled = false;
        /// <summary>
        /// Passed as the logging flag when GetCMDBXEntity loads the SQL settings. Nothing in this
        /// class sets it to true.
        /// </summary>
        bool g_bSqlLog = false;

        // Table: User Report Rows
        public DataTable table;

        // Table: Columns
        Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// Maps upper-cased column names to the table's DataColumn objects, so lookups from
        /// SetColumnValue and DisplayAdhocData ignore case.
        /// </summary>
        Dictionary<string, DataColumn> columns = new Dictionary<string, DataColumn>();

        // Testing Only
        bool bVerifyOnly;

        // Params
        List<string> nodes;
        /// <summary>
        /// Kept as given. The Nodes and Toolsets properties return array copies, or null when the
        /// list is null.
        /// </summary>
        List<string> toolsets;
        /// <summary>
        /// Both bounds are stored in UTC. StartTime and EndTime convert them back to local time on
        /// read.
        /// </summary>
        DateTime? startUtc;
        DateTime? endUtc;
        /// <summary>
        /// Parameter name to its list of values. It may be null, which GetParameterValue treats as
        /// having no parameters.
        /// </summary>
        Dictionary<string, List<string>> dictParValues;

        // Constructor
        public PSPlayer(DataTable table, List<string> nodes, List<string> toolsets,
            DateTime? startTime, DateTime? endTime, bool bUseUtc, Dictionary<string, List<string>> dictParValues, bool bVerifyOnly)
        {
            this.table = table;
            this.nodes = nodes;
            this.toolsets = toolsets;

            // The raw value is copied first so that a null start stays null and skips the
            // conversion.
            startUtc = startTime;
            if (startTime != null)
            {
                if (bUseUtc == true)
                {
                    // With bUseUtc the clock value is kept and only tagged as UTC.
                    startUtc = DateTime.SpecifyKind(startUtc.Value, DateTimeKind.Utc);
                }
                else
                {
                    // Otherwise the value is read as local time and shifted. In a UTC+2 zone,
                    // 10:00 becomes 08:00 UTC.
                    startUtc = DateTime.SpecifyKind(startUtc.Value, DateTimeKind.Local);
                    startUtc = startUtc?.ToUniversalTime();
                }
            }

            // The end bound follows the same rules as the start bound above.
            endUtc = endTime;
            if (endTime != null)
            {
                if (bUseUtc == true)
                {
                    endUtc = DateTime.SpecifyKind(endUtc.Value, DateTimeKind.Utc);
                }
                else
                {
                    endUtc = DateTime.SpecifyKind(endUtc.Value, DateTimeKind.Local);
                    endUtc = endUtc?.ToUniversalTime();
                }
            }

            this.dictParValues = dictParValues;

            // Indexes the table's existing columns by upper-cased name. If two names differ only
            // in case, the first one wins.
            foreach (DataColumn field in table.Columns)
            {
                if (!columns.ContainsKey(field.ColumnName.ToUpper()))
                {
                    columns[field.ColumnName.ToUpper()] = field;
                }
            }

            this.bVerifyOnly = bVerifyOnly;
        }

        /// <summary>
        /// Joins all values of a parameter with commas, so ["a","b"] gives "a,b". An unknown name
        /// or a null dictionary gives an empty string.
        /// </summary>
        public string GetParameterValue(string name)
        {
            // The null-conditional call plus `?? false` treats a missing dictionary as "not found"
            // instead of throwing.
            if ((dictParValues?.ContainsKey(name) ?? false))
            {
                List<string> parValues = dictParValues[name];
                return String.Join(",", parValues);
            }

            return String.Empty;
        }

        /// <summary>
        /// Stages a value for the next AddReportRow. The key is upper-cased, so "Name" and "NAME"
        /// are the same column.
        /// </summary>
        public void SetColumnValue(String name, object value)
        {
            values[name.ToUpper()] = value;
        }

        /// <summary>
        /// Builds one row from every staged value and appends it. The values dictionary is never
        /// cleared, so a value set for one row is carried into later rows unless it is overwritten.
        /// </summary>
        public void AddReportRow()
        {
            DataRow row = table.NewRow();
            foreach (var item in values)
            {
                // A column missing from the table is created on first use, with its type taken
                // from the current value.
                if (!columns.ContainsKey(item.Key))
                {
                    DataColumn type = new DataColumn();
                    // Unsigned integers map to signed columns of the same width. Any type not
                    // listed here, such as bool, float or decimal, falls to a string column.
                    if (item.Value is double)
                    {
                        type.DataType = Type.GetType("System.Double");
                    }
                    else if (item.Value is Int16 || item.Value is UInt16)
                    {
                        type.DataType = Type.GetType("System.Int16");
                    }
                    else if (item.Value is Int32 || item.Value is UInt32)
                    {
                        type.DataType = Type.GetType("System.Int32");
                    }
                    else if (item.Value is Int64 || item.Value is UInt64)
                    {
                        type.DataType = Type.GetType("System.Int64");
                    }
                    else if (item.Value is DateTime)
                    {
                        type.DataType = Type.GetType("System.DateTime");
                    }
                    else
                    {
                        type.DataType = Type.GetType("System.String");
                    }
                    // The new column takes the upper-cased key as its name, which keeps it in line
                    // with the columns dictionary.
                    type.ColumnName = item.Key;
                    // ReadOnly blocks edits once the row is in the table. It does not block the
                    // first assignment to this detached row.
                    type.ReadOnly = true;
                    table.Columns.Add(type);
                    // The column is recorded so that later rows reuse it rather than adding it a
                    // second time.
                    columns[item.Key] = type;
                }
                // A DataColumn's type is fixed by the first value seen. A later value of another
                // type is converted by the DataRow, or the assignment throws.
                row[item.Key] = item.Value;
            }
            table.Rows.Add(row);
        }

        /// <summary>
        /// Rebuilds stored key/value records as table rows: one row for each distinct row_uuid, one
        /// string column for each requested display column. An optional filter and sort are then
        /// applied.
        /// </summary>
        public void DisplayAdhocData(Guid table_id, string[] display_columns, string filter, string sort_order)
        {
            using (AOF_DataContext context = AOF_COPIA.GetDbContext(null))
            {
                // Loads every record of the table at once and groups them in memory, so only one
                // database query is made.
                List<PerfDataAdhocTable> adhoc_list = context.perfdataadhocs.Where(m => m.table_uuid == table_id).ToList();
                foreach (Guid row_id in adhoc_list.Select(m => m.row_uuid).Distinct().ToList())
                {
                    // All records that share this row id. Each record holds one column_name and
                    // column_value pair.
                    IEnumerable<PerfDataAdhocTable> row = adhoc_list.Where(m => m.row_uuid == row_id);
                    DataRow new_row = table.NewRow();
                    foreach (string col in display_columns)
                    {
                        // Missing display columns are created as string columns, named exactly as
                        // requested, and recorded under the upper-cased key.
                        if (!columns.ContainsKey(col.ToUpper()))
                        {
                            DataColumn type = new DataColumn();
                            type.DataType = Type.GetType("System.String");
                            type.ColumnName = col;
                            type.ReadOnly = true;
                            table.Columns.Add(type);
                            columns[col.ToUpper()] = type;
                        }

                        // Column names match ignoring case. When several records match, the first
                        // one is used. When none match, the cell is left as DBNull.
                        String value = row.Where(m => String.Compare(m.column_name, col, true) == 0).Select(m => m.column_value).FirstOrDefault();
                        if (value == null)
                        {
                            new_row[col] = DBNull.Value;
                        }
                        else
                        {
                            new_row[col] = value;
                        }
                    }
                    table.Rows.Add(new_row);
                }

                // Filter
                if (!string.IsNullOrEmpty(filter))
                {
                    // RowFilter uses DataColumn expression syntax, for example "Status =
                    // 'Failed'". The filtered copy replaces the table field.
                    try
                    {
                        DataView dv = new DataView(table);
                        dv.RowFilter = filter;
                        table = dv.ToTable();
                    }
                    catch (Exception ex)
                    {
                        // A bad filter is only logged, and the table stays unfiltered.
                        log.ErrorFormat("*** Invalid Filter: {0} ({1})", filter, ex.ExceptionSimpleToString());
                    }
                }

                // Sort
                if (!string.IsNullOrEmpty(sort_order))
                {
                    try
                    {
                        // The sort string takes DataView syntax, such as "Name ASC, Size DESC".
                        // The sorted copy replaces the table field, and a bad sort is only logged.
                        table.DefaultView.Sort = sort_order;
                        table = table.DefaultView.ToTable();
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("*** Invalid Sort: {0} ({1})", sort_order, ex.ExceptionSimpleToString());
                    }
                }
            }
        }

        public void WriteStatus(string message)
        {
            log.Info(message);
        }

        /// <summary>
        /// Runs a script on an already opened runspace. It waits on a worker task in 500 ms steps
        /// until the task ends or timeout seconds pass. A timeout of zero or less waits without
        /// limit.
        /// </summary>
        Collection<PSObject> RunPSHelper(Runspace runspace, string script, int timeout)
        {
            Pipeline pipeline = runspace.CreatePipeline(script);
            // Reset for each call, because the field is read after the wait loop to tell a timeout
            // apart from a normal end.
            bCancelled = false;
            PipelineState state = PipelineState.NotStarted;
            string error = null;

            Collection<PSObject> results = null;

            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            TaskFactory factory = new TaskFactory(token);

            // Invoke blocks, so it runs on a worker task while this thread watches the clock.
            var task = factory.StartNew(() =>
                {
                    try
                    {
                        // Thread.CurrentThread is captured inside the task, so cancelling aborts
                        // the worker thread that is blocked in Invoke.
                        using (CancellationTokenRegistration reg = cts.Token.Register(Thread.CurrentThread.Abort))
                        {
                            results = pipeline.Invoke();
                            state = pipeline.PipelineStateInfo.State;
                        }
                    }
                    catch (RuntimeException ex)
                    {
                        error = string.Format("PS Runtime Exception: {0}", ex.ExceptionSimpleToString());
                        state = PipelineState.Failed;
                    }
                    catch (ThreadAbortException)
                    {
                        // The abort raised by cancellation is turned into an error text, so the
                        // task ends normally rather than faulting.
                        error = "Cancelled";
                        state = PipelineState.Failed;
                    }
                    catch (Exception ex)
                    {
                        error = ex.ExceptionSimpleToString();
                        state = PipelineState.Failed;
                    }
                },
                token);

            DateTime timeStart = DateTime.Now;
            while (true)
            {
                // The task finished. The pipeline's own state is read again and decides the
                // result, replacing what the worker recorded.
                if (task.Wait(500))
                {
                    state = pipeline.PipelineStateInfo.State;
                    if (state == PipelineState.Failed)
                    {
                        if (string.IsNullOrEmpty(error))
                        {
                            // A failed state without a caught exception means the script itself
                            // raised a terminating error.
                            error = "(Remote) PS Runtime Exception: Script throws a terminating error";
                        }
                        else
                        {
                            error = "(Remote) " + error;
                        }
                        throw new MyUserException(error);
                    }

                    break;
                }
                if (timeout > 0)
                {
                    TimeSpan ts = DateTime.Now.Subtract(timeStart);
                    // With the default of 120 seconds, the cancel fires during the first 500 ms
                    // wait that ends after 120 seconds have passed.
                    if (ts.TotalSeconds >= timeout)
                    {
                        bCancelled = true;
                        cts.Cancel();
                        // Waits for the aborted worker to leave its catch block before any
                        // exception is raised.
                        task.Wait();
                        break;
                    }
                }
            }

            if (bCancelled)
            {
                throw new MyUserException("(Remote) Cancelling PS script because of timeout...");
            }

            // Even a run that completed can have written non-terminating error records. All of
            // them are read, joined with newlines, and raised as a single exception.
            if (pipeline.Error.Count > 0)
            {
                List<string> listError = new List<string>();
                while (!pipeline.Error.EndOfPipeline)
                {
                    var value = pipeline.Error.Read();
                    listError.Add(value.ToString());
                }

                throw new MyUserException(string.Join(Environment.NewLine, listError));
            }

            return results;
        }

        /// <summary>
        /// Looks up the node by exact name (the first match) and checks its Microsoft 365 settings.
        /// It then runs the script in a local runspace connected to Exchange Online. The sibling
        /// Run*PS methods follow the same steps with a different connect and disconnect pair.
        /// </summary>
        public Collection<PSObject> RunEXOPS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            // The context is disposed as soon as the entity is loaded, so no database connection
            // stays open while the script runs.
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            string error;
            // Checked before any runspace is opened, so bad node settings fail fast with their own
            // error text.
            bool rc = BelvaNix.PSExtensions.TestMicrosoft365Node(entity, out error);
            if (!rc)
            {
                throw new MyUserException($"Failed to connect Exchange Online. Error: {error}");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                bool bConnected = ExchangeOnlineExtensions.ConnectExchangeOnline(runspace, entity, ref error);
                if (!bConnected)
                {
                    throw new MyUserException($"Failed to connect Exchange Online. Error: {error}");
                }

                // The disconnect in finally runs after both success and failure, including timeout
                // exceptions from RunPSHelper.
                try
                {
                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        ExchangeOnlineExtensions.DisconnectExchangeOnline(runspace);
                    }
                }
            }
        }

        public Collection<PSObject> RunSPOPS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            string error;
            bool rc = BelvaNix.PSExtensions.TestMicrosoft365Node(entity, out error);
            if (!rc)
            {
                throw new MyUserException($"Failed to connect SharePoint Online. Error: {error}");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                // SharePoint needs the site URL stored in the node's office365 settings, in
                // addition to the entity.
                bool bConnected = SharePointOnlineExtensions.ConnectSharePointOnline(runspace, entity, entity.office365.SPUrl, ref error);
                if (!bConnected)
                {
                    throw new MyUserException($"Failed to connect SharePoint Online. Error: {error}");
                }

                try
                {
                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        SharePointOnlineExtensions.DisconnectSharePointOnline(runspace);
                    }
                }
            }
        }

        public Collection<PSObject> RunAzureADPS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            string error;
            bool rc = BelvaNix.PSExtensions.TestMicrosoft365Node(entity, out error);
            if (!rc)
            {
                throw new MyUserException($"Failed to connect Azure AD. Error: {error}");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                bool bConnected = BelvaNix.PSExtensions.ConnectAzureAD(runspace, entity, ref error);
                if (!bConnected)
                {
                    throw new MyUserException($"Failed to connect Azure AD. Error: {error}");
                }

                try
                {
                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        BelvaNix.PSExtensions.DisconnectAzureAD(runspace);
                    }
                }
            }
        }

        public Collection<PSObject> RunTeamPS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            string error;
            bool rc = BelvaNix.PSExtensions.TestMicrosoft365Node(entity, out error);
            if (!rc)
            {
                throw new MyUserException($"Failed to connect Microsoft Team. Error: {error}");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                bool bConnected = BelvaNix.PSExtensions.ConnectMicrosoftTeam(runspace, entity, ref error);
                if (!bConnected)
                {
                    throw new MyUserException($"Failed to connect Microsoft Team. Error: {error}");
                }

                try
                {
                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        BelvaNix.PSExtensions.DisconnectMicrosoftTeam(runspace);
                    }
                }
            }
        }

        public Collection<PSObject> RunVMwarePS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            // Takes the hosting credential stored under "vmware". A missing credential or missing
            // vmware block is rejected before a runspace is opened.
            var credential = entity.GetCredential("vmware");
            if (credential?.vmware == null)
            {
                throw new MyUserException("Invalid VMware Hosting Settings");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                bool bConnected = false;
                try
                {
                    // This connect helper reports failure by throwing. bConnected is set only
                    // after it returns, so a failed connect does not trigger a disconnect.
                    DrareVel.PSExtensions.ConnectVIServer(runspace, credential.vmware.VCenter, credential.vmware.vm_logon, credential.vmware.vm_password, credential.vmware.VMPort, credential.vmware.bNoHttps);
                    bConnected = true;
                }
                catch (Exception ex)
                {
                    throw new MyUserException("Failed to connect VI Server. Error: {0}", ex.ExceptionSimpleToString());
                }

                try
                {
                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        DrareVel.PSExtensions.DisconnectVIServer(runspace);
                    }
                }
            }
        }

        public Collection<PSObject> RunXenPS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            // Same steps as RunVMwarePS, but using the "xen" credential block and its own connect
            // and disconnect calls.
            var credential = entity.GetCredential("xen");
            if (credential?.xen == null)
            {
                throw new MyUserException("Invalid XenServer Hosting Settings");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                bool bConnected = false;
                try
                {
                    DrareVel.PSExtensions.ConnectXenServer(runspace, credential.xen.XenServer, credential.xen.Logon, credential.xen.Password);
                    bConnected = true;
                }
                catch (Exception ex)
                {
                    throw new MyUserException("Failed to connect XenServer. Error: {0}", ex.ExceptionSimpleToString());
                }

                try
                {
                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        DrareVel.PSExtensions.DisconnectXenServer(runspace);
                    }
                }
            }
        }

        public Collection<PSObject> RunAzAccountPS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            // Uses the "azure" credential: application id, directory id and certificate
            // thumbprint, plus the cloud instance stored as an int and turned into the enum.
            var credential = entity.GetCredential("azure");
            if (credential?.azure == null)
            {
                throw new MyUserException("Invalid Azure Hosting Settings");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                bool bConnected = false;
                try
                {
                    DrareVel.PSExtensions.ConnectAzAccount(runspace, credential.azure.ApplicationId, credential.azure.DirectoryId, credential.azure.CertificateThumbPrint, credential.azure.AzureCloudInstance.Int2Enum<AzureCloudInstanceType>());
                    // A subscription is selected only when the node defines one. Otherwise the
                    // account's default context is left as is.
                    if (!string.IsNullOrEmpty(entity.azure.subscription))
                    {
                        DrareVel.PSExtensions.SelectAzureSubscription(runspace, entity.azure.subscription, out string action);
                        log.InfoFormat("*** Select Azure Subscription: {0} ({1})", action, entity.azure.subscription);
                    }

                    bConnected = true;
                }
                catch (Exception ex)
                {
                    throw new MyUserException("Failed to connect XenServer. Error: {0}", ex.ExceptionSimpleToString());
                }

                try
                {
                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        // The disconnect run here is the same call that RunAzureADPS uses.
                        BelvaNix.PSExtensions.DisconnectAzureAD(runspace);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the script on the node itself over PowerShell remoting, using the node's Windows
        /// settings.
        /// </summary>
        public Collection<PSObject> RunPSRemoting(string machine, string script, int timeout = 2 * 60)
        {
            return RunPSRemotingHelper(machine, script, timeout, false);
        }

        /// <summary>
        /// Runs the script over remoting on the Hyper-V host named in the node's "hyperv"
        /// credential, not on the node itself.
        /// </summary>
        public Collection<PSObject> RunHyperVPSRemoting(string machine, string script, int timeout = 2 * 60)
        {
            return RunPSRemotingHelper(machine, script, timeout, true);
        }

        /// <summary>
        /// Connects to an on-premises Exchange server by importing a remote session into a local
        /// runspace, runs the script there, then removes the session.
        /// </summary>
        public Collection<PSObject> RunExchangePS(string machine, string script, int timeout = 2 * 60)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }
            // Only nodes with Exchange settings are accepted.
            if (entity.exchange == null)
            {
                throw new MyUserException($"Node '{machine}' is not an Exchange Server");
            }

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                string server = entity.GetNetbios();
                string connectionURI = entity.exchange.connection_uri;
                if (string.IsNullOrEmpty(connectionURI))
                {
                    connectionURI = $"http://{server}/powershell?serializationLevel=Full";
                }

                bool bConnected = false;
                try
                {
                    string error = string.Empty;
                    // A null auth mode becomes 0 and a null SSL flag becomes false. The connect
                    // call here sits inside the try, so the finally block checks bConnected before
                    // removing the session.
                    bConnected = BelvaNix.PSExtensions.ImportRemoteSession(
                        runspace,
                        entity.windows.Logon,
                        entity.windows.Password,
                        connectionURI,
                        "http://schemas.microsoft.com/powershell/Microsoft.Exchange",
                        (int)(entity.exchange.exchange_auth ?? 0),
                        entity.exchange.exchange_ssl ?? false,
                        ref error);
                    if (!bConnected)
                    {
                        throw new MyUserException("Failed to connect Exchange Server. Error: {0}", error);
                    }

                    return RunPSHelper(runspace, script, timeout);
                }
                finally
                {
                    if (bConnected)
                    {
                        BelvaNix.PSExtensions.RemoveRemoteSession(runspace);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a remote runspace instead of a local one. The script therefore runs on the target
        /// machine, and no connect or disconnect step is needed.
        /// </summary>
        Collection<PSObject> RunPSRemotingHelper(string machine, string script, int timeout, bool bHyperV)
        {
            OmegaCMDBXEntity entity;
            using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                EntityTable table = context.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (table == null)
                {
                    throw new MyUserException($"Could not find CMDB-X Node '{machine}'");
                }

                entity = table.GetEntity(context, true);
            }

            Runspace runspace;
            if (bHyperV)
            {
                var credential = entity.GetCredential("hyperv");
                // The host name is required. A null credential, missing hyperv block or empty host
                // all fail here.
                if (string.IsNullOrEmpty(credential?.hyperv?.HyperVHost))
                {
                    throw new MyUserException("Invalid Hyper-V Hosting Settings");
                }
                runspace = credential.hyperv.HyperVHost.GetPSRemotingRunspace(credential.hyperv.Logon, credential.hyperv.Password, credential.hyperv.PSPort, credential.hyperv.bPSHttps, false);
            }
            else
            {
                string server = entity.GetNetbios();
                // Each Windows setting is read null-safely, so a node without a windows block
                // yields null credentials and HTTP rather than throwing here.
                bool bPSHttps = entity.windows?.bPSHttps ?? false;
                string username = entity.windows?.Logon;
                // The stored password is passed through EncryptOrDecryptPassword with false, keyed
                // by the user name, before it is used.
                string password = Utilities.EncryptOrDecryptPassword(username, entity.windows?.Password, false);
                runspace = server.GetPSRemotingRunspace(username, password, entity.windows?.PSPort, bPSHttps, false);
            }

            // The using block disposes the runspace after the script, whether it returns or
            // throws.
            using (runspace)
            {
                runspace.Open();
                return RunPSHelper(runspace, script, timeout);
            }
        }

        #region Property
        /// <summary>
        /// Directory of the running assembly, taken on every read.
        /// </summary>
        public string HomePath
        {
            get
            {
                return Utilities.GetCurrentAssemblyDirectory();
            }
        }

        public string[] Nodes
        {
            get
            {
                return nodes?.ToArray();
            }
        }

        public string[] Toolsets
        {
            get
            {
                return toolsets?.ToArray();
            }
        }

        public DateTime? StartTimeUtc
        {
            get
            {
                return startUtc;
            }
        }

        public DateTime? EndTimeUtc
        {
            get
            {
                return endUtc;
            }
        }

        public DateTime? StartTime
        {
            get
            {
                // Converts the stored UTC bound to local time on each read. It is null when no
                // start time was given.
                return startUtc?.ToLocalTime();
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return endUtc?.ToLocalTime();
            }
        }

        public bool VerifyOnly
        {
            get
            {
                return bVerifyOnly;
            }
        }
        #endregion Property

        /// <summary>
        /// Loads the node's entity by name. On first use in the process it also loads the shared
        /// SQL settings from the alert-mechanism home directory.
        /// </summary>
        public OmegaCMDBXEntity GetCMDBXEntity(string node)
        {
            // An empty database name means the settings have not been loaded yet. Once loaded,
            // later calls from any instance skip this step.
            if (String.IsNullOrEmpty(g_Shared_SQLDbCfgInfo.SqlDatabase))
            {
                Link.GetAAMSqlSettings(ref g_Shared_SQLDbCfgInfo, g_bSqlLog, GetAAMHomeDir());
            }

            using (var context = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                // Unlike the Run*PS methods, this lookup goes through GetEntityByName rather than
                // an exact name query.
                var table = context.GetEntityByName(node);
                if (table == null)
                {
                    throw new MyUserException($"Node '{node}' is not found in CMDB-X");
                }

                return table.GetEntity(context, true);
            }
        }

        /// <summary>
        /// Reads the install paths from the registry key and returns the first one, or null when
        /// none is found.
        /// </summary>
        public string GetAAMHomeDir()
        {
            Utilities.GetAnyHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", out var lstPath);
            return lstPath?.FirstOrDefault();
        }

        /// <summary>
        /// Sorts the current rows with DataView syntax and puts the sorted copy in the table field.
        /// An invalid sort string is only logged, and the table is left as it was.
        /// </summary>
        public void SortReportRow(string sort_order)
        {
            try
            {
                DataView dv = table.DefaultView;
                dv.Sort = sort_order;
                table = dv.ToTable();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("*** Invalid Sort: {0} ({1})", sort_order, ex.ExceptionSimpleToString());
            }
        }

        /// <summary>
        /// Writes to the console, while WriteStatus writes to the log.
        /// </summary>
        public void ReportProgress(string message)
        {
            Console.WriteLine(message);
        }
    }
}
