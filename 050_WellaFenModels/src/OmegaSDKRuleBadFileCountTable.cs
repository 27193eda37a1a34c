/*
 * Rule settings table built on RalriTor.OmegaSDKRuleTable that holds two boolean flags and gets
 * its checksum from the shared Utilities helper.
 */
using RalriTor.Helper;
using System.Collections.Generic;

namespace WellaFen.Models
   {
   public class OmegaSDKRuleBadFileCountTable : RalriTor.OmegaSDKRuleTable
      {
      public bool BreakRuleWhenOracleNotAvailable {
        get;
        set;
      }
      public bool BreakRuleWhenAnyErrorOccured {
        get;
        set;
      }
      /// <summary>
      /// Hands this instance and the child checksums straight to the helper, with no extra step
      /// here.
      /// </summary>
      protected override string calculateCheckSumHelper(List<string> childCheckSums)
         {
         return Utilities.calculateCheckSum(this, childCheckSums);
         }
      }
   }
