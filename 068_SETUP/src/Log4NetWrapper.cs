/*
 * Supplies the product name, version text and log file location for the
 * DrareVel.Log4NetWrapperBase overrides. The log file SETUP_LOG.txt goes in the folder of the data
 * source when that folder is writable, and in the user's temp folder otherwise.
 */
using System;
using System.Reflection;
using CalneNia;
using DrareVel;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Layout;
using log4net.Appender;
using log4net.Repository;
using log4net.Config;
using log4net.Core;
using System.IO;

namespace SETUP
{
	#region Class Log4NetWrapper
	internal class Log4NetWrapper : DrareVel.Log4NetWrapperBase

	{
		#region Private functionality
		public override string GetProductName()
		{
			return ((AssemblyProductAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product;
		}
        public override string GetProductVersion()
        {
            // Joins the display version with the build version, as in "X (Build Version: Y)".
            return string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }

		protected override string GetLogFilePath()
		{
			string temp;

            // Writes the log file to the same folder with the given data source
            if (string.IsNullOrEmpty(GlobalVariables.g_ParentPath)) 
                temp = System.IO.Path.GetTempPath();
            else
            {
                // Takes the folder holding g_ParentPath, so for C:\Data\source.db the log goes
                // into C:\Data.
                temp = System.IO.Path.GetDirectoryName(GlobalVariables.g_ParentPath);
                if (!temp.IsFolderWritable())
                    temp = System.IO.Path.GetTempPath();
            }

            // GetDirectoryName returns no trailing separator, so one is added before the file name
            // is appended.
            if (!temp.EndsWith("\\")) temp += "\\";

            return temp + "SETUP_LOG.txt";
		}
		#endregion

	}
	#endregion
}
