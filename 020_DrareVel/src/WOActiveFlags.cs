/*
 * Records and reads an engine's state as three marker files, .ACTIVE, .INACTIVE and .STOPPED, kept
 * in a work folder or in a numbered subfolder per pool. SetEngineActiveFlag writes or touches the
 * file for the current state and deletes the others. EngineActive, EngineRunning and
 * TestStaleActiveFlag read the files back and treat a file whose last write is older than
 * allowedQuietMinutes as stale. The writer must refresh its flag more often than that limit, or
 * readers report the state as unknown and delete the file.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using log4net;
using DrasaRex;


namespace DrareVel
{
	public class WOActiveFlags
	{
		static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Pool_Id starts null, so flags go directly in WODir until it is set.
		/// </summary>
		public WOActiveFlags(string WODir, int allowedQuietMinutes = 5)
		{
			this.WODir = WODir;
			this.allowedQuietMinutes = allowedQuietMinutes;
		}

		public string WODir { get; set; }
		/// <summary>
		/// Only a value above zero puts flags in a subfolder; null, zero or a negative value keeps
		/// them in WODir itself.
		/// </summary>
		public int? Pool_Id { get; set; }

		public int allowedQuietMinutes { get; set; }

		/// <summary>
		/// For example, WODir "flags" with Pool_Id 3 gives flags\3\.ACTIVE; the separator is a
		/// literal backslash.
		/// </summary>
		private string GetFlagPath(string suffix)
		{
			if(Pool_Id > 0)
				return WODir + "\\" + Pool_Id + "\\" + suffix;
			else
				return WODir + "\\" + suffix;
		}
		public string EngineLiveFlag
		{
			get
			{
				return this.GetFlagPath(".ACTIVE");
			}
		}
		public string EngineInactiveFlag
		{
			get
			{
				return this.GetFlagPath(".INACTIVE");
			}
		}
		public string EngineStoppedFlag
		{
			get
			{
				return this.GetFlagPath(".STOPPED");
			}
		}

		/// <summary>
		/// Checks INACTIVE, then STOPPED, then ACTIVE, so when several files exist the first one
		/// found decides. Returns false when WODir is missing, null when no flag exists or the
		/// first one found is stale (which also deletes it), and true only for a fresh ACTIVE flag.
		/// Only WODir is checked for existence, not the pool subfolder.
		/// </summary>
		public bool? EngineActive
		{
			get
			{
				if (!Directory.Exists(WODir))
					return false;

				var f = EngineInactiveFlag;
				if (File.Exists(f))
				{
					if (!TestUpdatedEngineFlag(f))
						return null;
					return false;
				}

				f = EngineStoppedFlag;
				if (File.Exists(f))
				{
					if (!TestUpdatedEngineFlag(f))
						return null;
					return false;
				}

				f = EngineLiveFlag;
				if (File.Exists(f))
				{
					if (!TestUpdatedEngineFlag(f))
						return null;
					return true;
				}
				return null;
			}
		}
		/// <summary>
		/// Unlike EngineActive, this counts a fresh INACTIVE flag as running, and only a fresh
		/// STOPPED flag gives false; STOPPED is checked first, so it wins over the other two.
		/// </summary>
		public bool? EngineRunning
		{
			get
			{
				if (!Directory.Exists(WODir))
					return false;

				var f = EngineStoppedFlag;
				if (File.Exists(f))
				{
					if (!TestUpdatedEngineFlag(f))
						return null;
					return false;
				}

				f = EngineInactiveFlag;
				if (File.Exists(f))
				{
					if (!TestUpdatedEngineFlag(f))
						return null;
					return true;
				}

				f = EngineLiveFlag;
				if (File.Exists(f))
				{
					if (!TestUpdatedEngineFlag(f))
						return null;
					return true;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns true when the file was written within allowedQuietMinutes. Otherwise it deletes
		/// the file, logs at info level for a STOPPED flag and at warning level for the others, and
		/// returns false whether or not the delete succeeded.
		/// </summary>
		bool TestUpdatedEngineFlag(string path)
		{
			var dt = File.GetLastWriteTimeUtc(path);
			if ((DateTime.UtcNow-dt).TotalMinutes <= allowedQuietMinutes)
				return true;
			// Remove it
			try
			{
				File.Delete(path);
				if (path.ToUpper().EndsWith(".STOPPED"))
				{
					log.InfoFormat("REMOVED Stale Flag: {0}", path);
				}
				else
				{
					log.WarnFormat("REMOVED Stale Flag: {0}", path);
				}
			}
			catch { }
			return false;
		}
		/// <summary>
		/// Read-only counterpart to the stale check: returns true only when the ACTIVE file (or,
		/// for false, the INACTIVE file) exists and is older than the limit, and never deletes it.
		/// </summary>
		public bool TestStaleActiveFlag(bool bActive)
		{
			var path = bActive ? EngineLiveFlag : EngineInactiveFlag;
			if (!File.Exists(path))
				return false;
			var dt = File.GetLastWriteTimeUtc(path);
			return (DateTime.UtcNow - dt).TotalMinutes > allowedQuietMinutes;
		}
		/// <summary>
		/// Errors are logged and swallowed, so callers get no signal of failure. Rewriting an
		/// existing flag only updates its last write time, which is what keeps it fresh for the
		/// readers.
		/// </summary>
		public void SetEngineActiveFlag(bool bActive, bool bRunning = false, string extra = null)
		{
			try
			{
				string path;
				string dir;

				if (Pool_Id > 0)
					dir = WODir + "\\" + Pool_Id;
				else
					dir = WODir;
				// The pool subfolder is created on first use so the flag writes below have
				// somewhere to go.
				if (!Directory.Exists(dir))
				{
					try
					{
						Directory.CreateDirectory(dir);
					}
					catch
					{
						throw new MyUserException("Could not access network folder: {0}", dir);
					}
				}

				if (bActive)
				{
					// Get rid of any remaining INACTIVE or STOPPED flags (e.g. inherited by network)
					path = this.EngineStoppedFlag;
					if (File.Exists(path))
					{
						File.Delete(path);
						log.InfoFormat("Flag Generator active status for WO folder: {0}", WODir);
					}

					// Get rid of any remaining INACTIVE or STOPPED flags (e.g. inherited by network)
					path = this.EngineInactiveFlag;
					if (File.Exists(path))
					{
						File.Delete(path);
						log.InfoFormat("Flag Generator active status for WO folder: {0}", WODir);
					}

					path = this.EngineLiveFlag;
					if (!File.Exists(path))
					{
						File.WriteAllText(path, "Generator active");
						// Write "Active" log message
						if (Pool_Id.HasValue)
							log.InfoFormat("{1} Status (Pool#{0}): *** ACTIVE ***", Pool_Id, string.IsNullOrEmpty(extra) ? "Engine" : extra);
						else
							log.InfoFormat("{0} Status: *** ACTIVE ***", string.IsNullOrEmpty(extra) ? "Engine" : extra);
					}
					else
					{
						File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
						log.DebugFormat("{0} Status: *** ACTIVE ***", string.IsNullOrEmpty(extra) ? "Engine" : extra);
					}
				}
				else
				{
					// Process shutting down - get rid of the active flag
					path = this.EngineLiveFlag;
					if (File.Exists(path))
					{
						File.Delete(path);
						log.InfoFormat("Flag Generator inactive status for WO folder: {0}", WODir);
					}

					// Running flag or just the stopped flag?
					if (bRunning)
					{
						// Get rid of STOPPED flag
						try
						{
							// A failed delete is ignored here; File.Delete does not throw when the
							// file is simply absent.
							File.Delete(this.EngineStoppedFlag);
						}
						catch { }
						path = this.EngineInactiveFlag;
						if (!File.Exists(path))
						{
							File.WriteAllText(path, "Generator inactive");
							// Write "Inactive" log message
							log.InfoFormat("{0} Status: *** INACTIVE ***", string.IsNullOrEmpty(extra) ? "Engine" : extra);
						}
						else
						{
							File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
							log.DebugFormat("{0} Status: *** INACTIVE ***", string.IsNullOrEmpty(extra) ? "Engine" : extra);
						}
					}
					else
					{
						// Get rid of INACTIVE flag
						try
						{
							File.Delete(this.EngineInactiveFlag);
						}
						catch { }
						// Stopped flag
						path = this.EngineStoppedFlag;
						if (!File.Exists(path))
						{
							File.WriteAllText(path, "Generator stopped");
							// Write "Stopped" log message
							log.InfoFormat("{0} Status: *** STOPPED ***", string.IsNullOrEmpty(extra) ? "Engine" : extra);
						}
						else
						{
							File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
							log.DebugFormat("{0} Status: *** STOPPED ***", string.IsNullOrEmpty(extra) ? "Engine" : extra);
						}
					}

				}
			}
			catch (MyUserException x)
			{
				log.Error(x.Message);
			}
			catch (Exception x)
			{
				// Any other failure, such as a locked or unreachable flag file, is logged as fatal
				// but not rethrown.
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", x.StackTrace);
			}			
		}
	}
}
