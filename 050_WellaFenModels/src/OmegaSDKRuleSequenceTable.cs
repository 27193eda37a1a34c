/*
 * Rule settings table with optional low, medium and critical integer levels plus two flags,
 * checksummed through the shared Utilities helper.
 */
using RalriTor.Helper;
using System;
using System.Collections.Generic;

namespace WellaFen.Models
   {
   public class OmegaSDKRuleSequenceTable : RalriTor.OmegaSDKRuleTable
      {
      /// <summary>
      /// The three levels are independent nullable ints: any of them may be unset, and no ordering
      /// between them is checked here.
      /// </summary>
      public Nullable<int> low {
        get;
        set;
      }
      public Nullable<int> medium {
        get;
        set;
      }
      public Nullable<int> critical {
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
