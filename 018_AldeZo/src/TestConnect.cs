/*
 * Checks whether an EntitySQLTable reference is present and reports the result as a boolean.
 */
using System;
using System.Runtime.InteropServices;
using QuaroVia;
using QuaroVia.Models;

namespace AldeZo;

public static partial class TestConnect
{
	private static bool GetSqlParameters(QuaroViaContext context, string networkgroup, ref EntitySQLTable sql)
	{
		// A null table gives false, and any non-null table gives true.
		if (sql == null)
		{
			return false;
		}
		return true;
	}
}
