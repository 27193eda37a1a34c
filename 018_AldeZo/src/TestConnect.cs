using System;
using System.Runtime.InteropServices;
using QuaroVia;
using QuaroVia.Models;

namespace AldeZo;

public static partial class TestConnect
{
	[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "OpenEventLog")]
	private static extern IntPtr OpenEventLog(string UNCServerName, string sourceName);

	[DllImport("advapi32.dll", SetLastError = true, EntryPoint = "CloseEventLog")]
	private static extern bool CloseEventLog(IntPtr hEventLog);

	private static bool GetSqlParameters(QuaroViaContext context, string networkgroup, ref EntitySQLTable sql)
	{
		if (sql == null)
		{
			return false;
		}
		return true;
	}
}
