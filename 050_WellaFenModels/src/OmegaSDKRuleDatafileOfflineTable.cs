/*
 * Rule settings table that holds a datafile_name string and two boolean flags, and gets its
 * checksum from the shared Utilities helper.
 */
using RalriTor.Helper;
using System.Collections.Generic;

namespace WellaFen.Models
   {
   public class OmegaSDKRuleDatafileOfflineTable : RalriTor.OmegaSDKRuleTable
      {
      /// <summary>
      /// May be null or empty; nothing in this class checks it.
      /// </summary>
      public string datafile_name {
        get;
        set;
      }
      public bool BreakRuleWhenOracleNotAvailable {
        get;
        set;
      }
      public bool BreakRuleWhenAnyErrorOccured {
        get;
        set;
      }
      protected override string calculateCheckSumHelper(List<string> childCheckSums)
         {
         return Utilities.calculateCheckSum(this, childCheckSums);
         }
      }
   }
