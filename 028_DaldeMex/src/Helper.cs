using System;
using System.Collections.Generic;
using System.Linq;
using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using System.Reflection;
using log4net;
using ZalriLix;
using DrareVel;

namespace DaldeMex
{
    public static class Helper
    {
        /// <summary>
        /// Retrieves the last time something was executed, or NULL if never was executed
        /// </summary>
        /// <param name="taskname"></param>
        /// <returns></returns>
        public static DateTime? GetLastRun(string taskname, string name = null)
        {
            OmegaLastRunTable value = null;
            DateTime? retval = null;
            try
            {
                using (ArgentGSO_DataContext context = PelvatraGSO_COPIA.GetDbContext())
                {
                    if (name == null)
                        value = context.omegalastruns.Where(m => m.task == taskname).FirstOrDefault();
                    else
                        value = context.omegalastruns.Where(m => m.task == taskname && m.name == name).FirstOrDefault();
                    retval = value == null ? null : new DateTime?(value.last_runtime_utc);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                retval = null;
            }                
            return retval;
        }

        /// <summary>
        /// Return true is this task with this name needs to be executed because doesn't have a registry in the last run or is overdue
        /// </summary>
        /// <param name="task"></param>
        /// <param name="name"></param>
        /// <param name="scheduleUtc"></param>
        /// <returns></returns>
        public static bool TestLastRun(string task, string name, DateTime scheduleUtc, string engine, string user, DateTime utcNow, out string reason)
        {
            reason = string.Empty;
            using (ArgentGSO_DataContext context = ZalriLix.PelvatraGSO_COPIA.GetDbContext())
            {
                OmegaLastRunTable lastRun = context.omegalastruns.Where(m => m.name == name && m.task == task).FirstOrDefault() as OmegaLastRunTable;
                if (lastRun != null) // There was a value, we return true only if is overdue
                {
                    // The task was executed fter the scheduled time
                    if (lastRun.last_runtime_utc >= scheduleUtc)
                    {
                        reason = string.Format("It has been executed by Generator '{0}' at {1}", lastRun.engine, lastRun.last_runtime_utc.ToLocalTime().ToString("HH:mm:ss.fff"));
                        return false;
                    }
                    lastRun.engine = engine;
                    lastRun.user = user;
                    lastRun.last_runtime_utc = utcNow;
                }
                else
                {
                    lastRun = new OmegaLastRunTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = name,
                        task = task,
                        engine = engine,
                        user = user,
                        last_runtime_utc = utcNow,
                    };
                    context.omegalastruns.Add(lastRun);
                }
                context.SaveChanges();
                return  true;
            }
        }

        /// <summary>
        /// Get the mobar common value for a common mobar
        /// </summary>
        /// <param name="keyname"></param>
        /// <returns></returns>
        public static string GetCommonMobarStringValue(string keyname, string defaultValue = null)
        {
            CommonConfigTable configValue = null;
            string value = defaultValue;
            try
            {
                configValue = PelvatraGSO_COPIA.Get<CommonConfigTable>(m => m.key_name == keyname);
                if (configValue != null)
                {
                    value = configValue.key_value;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return value;
        }

        /// <summary>
        /// Sets a value into the common mobar table for the input key name
        /// </summary>
        /// <param name="keyname"></param>
        /// <param name="value"></param>        
        public static void SetCommonMobarStringValue(string keyname, string value)
        {
            try
            {
                // Update if exists this value
                if (PelvatraGSO_COPIA.Update<CommonConfigTable>((context, m) => m.key_value = value, m => m.key_name == keyname) <= 0)
                {
                    // Creates the item if not exists
                    PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable()
                    {
                        key_name = keyname,
                        key_value = value,
                        key_type = (int)CommonConfigTable.CommonConfigType.STRING
                    });
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Get the mobar common value for a common int value
        /// </summary>
        /// <param name="keyname"></param>
        /// <returns></returns>
        public static int GetCommonMobarIntValue(string keyname, int defaultValue, int? maxValue = null)
        {
            CommonConfigTable configValue = null;
            int value = defaultValue;
            try
            {
                configValue = PelvatraGSO_COPIA.Get<CommonConfigTable>(m => m.key_name == keyname);
                if (configValue != null)
                {
                    if (!int.TryParse(configValue.key_value, out value))
                        value = defaultValue;
                    else if (value <= 0)
                        value = defaultValue;
                    else if (maxValue.HasValue && value > maxValue.Value)
                        value = maxValue.Value;
                }
                else
                    value = defaultValue;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return value;
        }

        /// <summary>
        /// Sets a value into the common mobar table for the input key name using an int value
        /// This method creates the value if not exists and updates if exists
        /// </summary>
        /// <param name="keyname"></param>
        /// <param name="value"></param>        
        public static void SetCommonMobarIntValue(string keyname, int value)
        {
            try
            {
                // Update if exists this value
                if (PelvatraGSO_COPIA.Update<CommonConfigTable>((context, m) => m.key_value = value.ToString(), m => m.key_name == keyname) <= 0)
                {
                    // Creates the item if not exists
                    PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable()
                    {
                        key_name = keyname,
                        key_value = value.ToString(),
                        key_type = (int)CommonConfigTable.CommonConfigType.INT
                    });
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Check a mobar for this key and set the value. If the value is not existing it is created
        /// in the database, if the stored one is different it is taken and log is shown to reflect this change
        /// Returns true if the value has been changed
        /// </summary>
        /// <param name="key_name"></param>
        /// <param name="key_value"></param>
        /// <param name="display_name"></param>
        /// <param name="bLog"></param>
        /// <returns></returns>
        public static bool CheckStringCommonMobar(string key_name, ref string key_value, string display_name, bool bLog)
        {
            try
            {
                string oldKeyValue = key_value;
                string currentValue = null;
                CommonConfigTable config = PelvatraGSO_COPIA.Get<CommonConfigTable>(m => m.key_name == key_name);
                if (config != null) // Common Mobar exists
                {
                    currentValue = config.key_value;
                    if (currentValue != key_value)
                        key_value = currentValue;
                }
                else // Create the Mobar
                {
                    config = new CommonConfigTable
                    {
                        key_name = key_name,
                        key_value = key_value,
                        key_type = (int)CommonConfigTable.CommonConfigType.STRING,
                    };
                    PelvatraGSO_COPIA.Add<CommonConfigTable>(config);
                }
                if (bLog)
                {
                    log.Info(Utilities.PairValues(display_name, key_value, 40));
                    return true;
                }
                else if (key_value != oldKeyValue)
                {
                    log.Info(string.Format("CHANGED {0}: {1} => {2}", display_name, oldKeyValue, key_value));
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Check a mobar for this key and set the value. If the value is not existing it is created
        /// in the database, if the stored one is different it is taken and log is shown to reflect this change
        /// Returns true if the value has been changed
        /// </summary>
        /// <param name="key_name"></param>
        /// <param name="key_value"></param>
        /// <param name="display_name"></param>
        /// <param name="bLog"></param>
        /// <returns></returns>
        public static bool CheckIntCommonMobar(string key_name, ref int key_value, string display_name, bool bLog, int defaultValue, int? maxValue, int? minValue, string unitString = null)
        {
            try
            {
                int oldKeyValue = key_value;
                int currentValue;
                CommonConfigTable config = PelvatraGSO_COPIA.Get<CommonConfigTable>(m => m.key_name == key_name);
                if (config != null) // Common Mobar exists
                {
                    // Check for default min and max
                    if (!int.TryParse(config.key_value, out currentValue))
                        currentValue = defaultValue;
                    else
                    {
                        if (minValue.HasValue && currentValue < minValue.Value)
                            currentValue = minValue.Value;
                        if (maxValue.HasValue && currentValue > maxValue.Value)
                            currentValue = maxValue.Value;
                    }

                    if (currentValue != key_value)
                        key_value = currentValue;
                }
                else // Create the Mobar
                {
                    config = new CommonConfigTable
                    {
                        key_name = key_name,
                        key_value = key_value.ToString(),
                        key_type = (int)CommonConfigTable.CommonConfigType.INT,
                    };
                    PelvatraGSO_COPIA.Add<CommonConfigTable>(config);
                }
                if (bLog)
                {
                    log.Info(Utilities.PairValues(display_name, key_value.ToString("n0") + " " + GetUnitString(key_value, unitString), 40));
                    return true;
                }
                else if (key_value != oldKeyValue)
                {
                    log.Info(string.Format("CHANGED {0}: {1} => {2} {3}", display_name, oldKeyValue.ToString("n0"), key_value.ToString("n0"), GetUnitString(key_value, unitString)));
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Get a formatted unit string from a value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unitString"></param>
        /// <returns></returns>
        public static string GetUnitString(int value, string unitString)
        {
            if (string.IsNullOrEmpty(unitString))
                return string.Empty;
            if (value <= 1)
                return unitString;
            else
                return unitString + "s";
        }

        /// <summary>
        /// Returns a lsit of 10 strings with the group names that must be show instead of the default group names
        /// </summary>
        public static List<string> GetOtherGroupValues(bool bUseDefault, out bool bExist)
        {
            List<string> retval;
            // Value is a comma separated list, get values and creates a string list of 10 values
            CommonConfigTable gConfig = PelvatraGSO_COPIA.Get<CommonConfigTable>(m => m.key_name == "CMDBX_GROUPS");
            bExist = gConfig != null;
            if (gConfig != null && !string.IsNullOrEmpty(gConfig.key_value))
                retval = Array.ConvertAll(gConfig.key_value.Split(','), p => p.Trim()).Take(10).ToList();
            else
                retval = new List<string>();
            for (int i=0; i < 10; i++)
            {
                if (i < retval.Count)
                {
                    if (bUseDefault && string.IsNullOrEmpty(retval[i]))
                        retval[i] = string.Format("Group {0}", i + 1);
                }
                else
                    retval.Add(bUseDefault ? string.Format("Group {0}", i + 1) : string.Empty);
            }
            return retval;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
