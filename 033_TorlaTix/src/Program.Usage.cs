/*
 * Prints the command-line syntax of every administrative operation and holds the process entry
 * point. Main registers an assembly-resolve hook on the current application domain, then hands the
 * arguments to MainHelper, whose integer result becomes the process exit code. ShowUsage only
 * writes text to the console; it reads no arguments and changes no state.
 */
using System;
using DrareVel;
using PelvatraPrerequisiteXml;
using TalbeVo;
using RalriTor;
using System.Reflection;
using System.IO;
using AOF_DATA;
using PelreVel;
using ValroVan;
using AOF_DAL;
using ZalriLix;
using ElsaLia;
using VelsaVan;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.CodeDom.Compiler;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.CSharp;
using PelvatraRTCore;
namespace TorlaTix
{
  partial class Program
  {
    /// <summary>
    /// Writes one line for each supported form of the command line, each beginning with the
    /// executable's file name so the text matches how the tool was launched. In the format strings
    /// xxxx marks a text value, nnnn or nnn a number, and square brackets optional parts.
    /// </summary>
    private static void ShowUsage ()
    {
      // Keeps only the file name of the entry assembly's location, so a location ending in
      // \tool.exe prints as tool.exe in every line below.
      string pszProcessName = System.IO.Path.GetFileName (Assembly.GetEntryAssembly ().Location);

      // {0} in each format string is replaced by the process name. Every form from here to /patch
      // also lists /Pelvatra_Password, while the help form, /integrity and /send do not.
      Console.WriteLine ("Usage: {0} [/help | /?]", pszProcessName);
      Console.WriteLine ("Usage: {0} /administrator [/reset] [/account:xxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /service /account:xxxx /password:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /certificate /thumbprint:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /firewall /allowed_ip:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cluster /name:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /port /base:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /change_generator_mode [/normal|/suspend|/trial] [/email:xxxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /change_generator /old:xxxx /new:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /change_sql_database /server:xxxx /database:xxxx [/logon:xxxx] [/password:xxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /move_path /path:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] [/production | /test_mode | /reactivate /pool_dynamic /schedule_dynamic] /Pelvatra_Password:xxxx", pszProcessName);
      // The /start value holds a space between date and time, so the form shows it wrapped in
      // quotes to keep the switch and its value as one argument.
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] [\"/start:yyyy-MM-dd HH:mm:ss\"] /suspend:nnnn /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] /restore_engine /bku:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] /show [/show:production | /show:test_mode] /bku:xxxx [/csv:xxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] /cross_check /bku:xxxx [/csv:xxxx] [/simulate] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] /cross_check_and_sync [/remove_test_mode] [/csv:xxxx] [/simulate] /bku:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] /not_test_offline_node /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /relator [/name:xxxx] [/folder] /assign:mgroup~generator /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx [/delete | /unlicense | /license] /nodes:xxxx [/toolset:xxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx [/suspend:nnnn | /reactivate] [\"/start:yyyy-MM-dd HH:mm:ss\"] /nodes:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx /list_suspend /output:file /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx /sync /bku:xxxx [/wipe | /maintenance] [/simulate] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx /sync /csv:xxxx [/group:xxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx /sync /csv:xxxx /maintenance [/simulate] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx /update /nodes:xxxx [/property:key:value...] [/group:xxxx] [/toolset:xxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx /mgroup [/add | /remove] /nodes:xxxx /group:xxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cmdbx /redundant [/list | /simulate | /merge] [/nodes:xxxx] [/include_ip] [/csv:xxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /purge /compliance [/repository:xxxx] [/batch:nnnn] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /purge /performance [/datastore:xxxx] [/batch:nnnn] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /change_node_type /nodes:xxxx [/windows|/unix|/linux|/aix|/hp-ux|/sunos|/sco|/ipaddress] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /task /csv:xxxx [/include_all] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /ownership /reset [/new:xxxxx] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /ownership /owner:xxxxx [/new:xxxxx] [name:xxxxx] [/simulate] /Pelvatra_Password:xxxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /wia [/enable | /disable] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /wia [/https:xxxx] [/http:xxxx] [/thumbprint:xxxx] [/allowed_ip:xxxxx] /Pelvatra_Password:xxxx", pszProcessName);
      // Doubled braces are escapes in Console.WriteLine's composite formatting and print as a
      // single pair, so the user sees /backend:{default}.
      Console.WriteLine ("Usage: {0} /wia [/backend:ip1,ip2... | /backend:{{default}}] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /rtp [/max:nnn] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /resource_limit [/default] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /cpu_limit [/total:nnn] [/process:nnn] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /pelvatra_free_monitoring [/enable | /disable] /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /fix_logon_logoff_sql_index /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /patch /file:xxxxx /Pelvatra_Password:xxxx", pszProcessName);
      Console.WriteLine ("Usage: {0} /integrity [/all] [/email | /email:xxxx] [/email_to_pelvatra] [/exclude_runtime_data]", pszProcessName);
      Console.WriteLine ("Usage: {0} /send /from:xxxx [/email:xxxx] /file:xxxx", pszProcessName);
    }
    /// <summary>
    /// Entry point. It returns MainHelper's result unchanged as the process exit code.
    /// </summary>
    static int Main ( string[] args )
    {
      AppDomain cd = AppDomain.CurrentDomain;
      // The hook is registered before MainHelper is entered, so assembly loads caused by
      // MainHelper and the code it calls can go through the resolve handler.
      PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(cd);
      return MainHelper(args);
    }
  }
}
