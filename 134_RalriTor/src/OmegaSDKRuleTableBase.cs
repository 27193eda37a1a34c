/*
 * Abstract base holding the columns every rule row shares: identity, name, type, access, category
 * and folder, logging and occurrence settings, links, a row version and a record header. It
 * derives from COPIA_Object and leaves four questions to subclasses. They say whether big-int ids
 * are used, whether the standard header and locking are supported, and which property names form
 * the unique key.
 */
using Newtonsoft.Json;
using System;
using RalriTor.Helper;

namespace RalriTor
{
    public abstract class OmegaSDKRuleTableBase : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public Guid rule_type { get; set; }
        public String rule_type_name { get; set; }
        public Int32? group_access { get; set; }
        public Int32? other_access { get; set; }
        public Boolean no_raise_event { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String rule_category { get; set; }
        public String subcategory { get; set; }
        public String folderPath { get; set; }
        public String console_comment { get; set; }
        public Boolean save_to_apu { get; set; }
        public String data_store { get; set; }
        public Boolean logeach { get; set; }
        public Int32? logeach_after { get; set; }
        public Boolean check_occurrence { get; set; }
        public Int32? occurrence { get; set; }
        public Int32? reset_after { get; set; }
        public Int32? ignore_same_event_lookback { get; set; }
        public String url { get; set; }
        public String runbook { get; set; }
        public String application { get; set; }
        public Byte[] RowVersion { get; set; } //Concurrency time-stamp
        /// <summary>
        /// Starts as a new STHeader, so a freshly built row has a header object without the caller
        /// making one.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();

        public abstract Boolean UseBigIntId();
        public abstract Boolean StandardHeaderSupported();
        public abstract Boolean LockSupported();
        public abstract String[] GetUniqueKeys();

    }
}
