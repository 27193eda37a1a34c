using System;
using System.Data.SQLite;

namespace RalriTor.SQLITE
{
    /// <summary>
    /// The T-SQL string functions that the given SQL of the product plug-ins uses (RenameGroup:
    /// FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0)), with T-SQL's meaning, for the SQLite connections of
    /// this process (the SQLite back ends and the SQL Server Compact stand-in, which runs on SQLite).
    /// </summary>
    public static class TSqlFunctions
    {
        private static readonly object sync = new object();
        private static bool registered;

        /// <summary>Registers STUFF and LEN once; connections opened afterwards know them.</summary>
        public static void Register()
        {
            lock (sync)
            {
                if (registered) return;
                SQLiteFunction.RegisterFunction(typeof(Stuff));
                SQLiteFunction.RegisterFunction(typeof(Len));
                registered = true;
            }
        }

        private static bool IsNull(object value) => value == null || value is DBNull;

        /// <summary>STUFF(s, start, length, replace): deletes length characters of s from the 1-based start and
        /// inserts replace there; NULL when s, start or length is NULL, start is outside s or length is negative.</summary>
        [SQLiteFunction(Name = "STUFF", Arguments = 4, FuncType = FunctionType.Scalar)]
        public class Stuff : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1]) || IsNull(args[2])) return null;
                string s = Convert.ToString(args[0]);
                long start = Convert.ToInt64(args[1]);
                long length = Convert.ToInt64(args[2]);
                if (start < 1 || start > s.Length || length < 0) return null;
                int from = (int)start - 1;
                int to = (int)Math.Min(s.Length, from + length);
                return s.Substring(0, from) + (IsNull(args[3]) ? string.Empty : Convert.ToString(args[3])) + s.Substring(to);
            }
        }

        /// <summary>LEN(s): the number of characters of s without its trailing blanks; NULL for NULL.</summary>
        [SQLiteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Len : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0])) return null;
                return (long)Convert.ToString(args[0]).TrimEnd(' ').Length;
            }
        }
    }
}
