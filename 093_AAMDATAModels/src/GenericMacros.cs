/*
 * Defines row models, most of which implement COPIA_Object: each such class reports its id, header
 * and lock options, names the properties that must be unique, and builds a checksum. The checksum
 * runs bottom-up: a parent asks each loaded child for its own checksum, collects them in a list,
 * then passes itself and that list to Utilities.calculateCheckSum. Children with no children of
 * their own pass only themselves. Each child points back through mother_uuid and a parent
 * property. MapTable goes two levels deep, because each dot folds in its rules, and its two
 * subclasses replace only the final call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A named alert macro whose steps are stored in macroalertitems; name is its unique key, and
    /// it supports both the standard header and the lock, so it declares both record_header and
    /// record_lock.
    /// </summary>
    public class MacroAlertTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        /// <summary>
        /// Timestamp marks RowVersion as the row-version concurrency token, so under Entity
        /// Framework an update whose stored version has changed since the row was read is rejected
        /// rather than silently overwriting it.
        /// </summary>
        [Timestamp]
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// When this collection is null, for example because the items were never loaded,
        /// calculateCheckSum treats the macro as having no items instead of throwing.
        /// </summary>
        public virtual ICollection<MacroAlertItemTable> macroalertitems { get; set; }
        /// <summary>
        /// Each item's checksum is collected first, in whatever order the collection enumerates,
        /// and the list then goes with this object to the helper; with two items the list holds two
        /// strings, and with none it is empty but is still passed.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (this.macroalertitems != null)
            {
                foreach (MacroAlertItemTable childModel in this.macroalertitems)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        /// <summary>
        /// Kept separate and virtual so a subclass can change only the type argument given to the
        /// shared utility while reusing the child loop above.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroAlertTable>(this, childCheckSums);
        }
        /// <summary>
        /// These flags must agree with the declared properties: StandardHeaderSupported true goes
        /// with record_header and LockSupported true with record_lock.
        /// </summary>
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        /// <summary>
        /// Builds a new one-element array on each call, so a caller that changes the returned array
        /// does not affect later calls.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        /// <summary>
        /// Initialised with a new instance so a freshly constructed object starts with a non-null
        /// header and lock.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }

    /// <summary>
    /// One step of an alert macro; mother_uuid holds the owning macro's uuid and parent navigates
    /// back to it, and since it owns no rows its checksum covers only itself.
    /// </summary>
    public class MacroAlertItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String AlertName { get; set; }
        public int Rank { get; set; }
        public int SleepBeforeAction { get; set; }
        public String Parameter_1 { get; set; }
        public String Parameter_2 { get; set; }
        /// <summary>
        /// The window fields are all nullable and independent of one another, so code reading them
        /// must handle any of the three being absent.
        /// </summary>
        public Boolean? bWithinTimeRange { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public Boolean bFireLater { get; set; }
        public String Calendar { get; set; }
        public Boolean bUseUtc { get; set; }
        public virtual MacroAlertTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroAlertItemTable>(this);
        }
    }
    /// <summary>
    /// Same shape as the alert macro (name key, header, lock, item list), with added query and SQL
    /// connection properties kept on the parent rather than on its items.
    /// </summary>
    public class MacroEmailTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public int option { get; set; }
        public String ps { get; set; }
        public String Query { get; set; }
        public Boolean bStoredProcedure { get; set; }
        public String SqlServer { get; set; }
        public String Database { get; set; }
        public String SqlLogon { get; set; }
        public String SqlPassword { get; set; }
        public Boolean TrustServerCertificate { get; set; }
        public Boolean Encrypt { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }
        public virtual ICollection<MacroEmailItemTable> macroemailitems { get; set; }
        /// <summary>
        /// Follows the same bottom-up pattern over macroemailitems, so a null collection yields an
        /// empty child list and a non-null one contributes one string per item.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (this.macroemailitems != null)
            {
                foreach (MacroEmailItemTable childModel in this.macroemailitems)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        /// <summary>
        /// No subclass in this file overrides this hook; it mirrors the alert macro so a derived
        /// type could pass itself as the type argument.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroEmailTable>(this, childCheckSums);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        /// <summary>
        /// Uniqueness is by name only; the connection properties are not part of the key.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
    /// <summary>
    /// One address entry of an email macro, linked by mother_uuid; it has no children, so it uses
    /// the one-argument checksum overload.
    /// </summary>
    public class MacroEmailItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String EmailAddress { get; set; }
        public int importance { get; set; }
        public int option { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public Boolean? bWithinTimeRange { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public String Calendar { get; set; }
        public Boolean bUseUtc { get; set; }
        public int Rank { get; set; }
        public virtual MacroEmailTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroEmailItemTable>(this);
        }
    }

    /// <summary>
    /// SMS counterpart of the email macro, without the SQL properties; its entries are in
    /// macrosmsitems.
    /// </summary>
    public class MacroSMSTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }
        public virtual ICollection<MacroSMSItemTable> macrosmsitems { get; set; }
        /// <summary>
        /// A null macrosmsitems gives an empty list; otherwise each entry adds its own checksum in
        /// enumeration order.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (this.macrosmsitems != null)
            {
                foreach (MacroSMSItemTable childModel in this.macrosmsitems)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroSMSTable>(this, childCheckSums);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
    /// <summary>
    /// Holds the same scheduling fields as the email item but a PhoneNumber in place of an address;
    /// its checksum covers only itself.
    /// </summary>
    public class MacroSMSItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String PhoneNumber { get; set; }
        public int option { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public Boolean? bWithinTimeRange { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public String Calendar { get; set; }
        public Boolean bUseUtc { get; set; }
        public int Rank { get; set; }
        public int importance { get; set; }
        public virtual MacroSMSTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroSMSItemTable>(this);
        }
    }

    /// <summary>
    /// Service macro built the same way, with header and lock support and name as the unique key;
    /// its entries are in macroserviceitems.
    /// </summary>
    public class MacroServiceTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }
        public virtual ICollection<MacroServiceItemTable> macroserviceitems { get; set; }
        /// <summary>
        /// Gathers each service item's checksum before delegating to the helper; the item type owns
        /// no rows, so this tree is only one level deep.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (this.macroserviceitems != null)
            {
                foreach (MacroServiceItemTable childModel in this.macroserviceitems)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroServiceTable>(this, childCheckSums);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
    /// <summary>
    /// The smallest item type here, with a service name, display name and Rank, plus the link back
    /// to its macro.
    /// </summary>
    public class MacroServiceItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String ServiceName { get; set; }
        public String DisplayName { get; set; }
        public int Rank { get; set; }
        public virtual MacroServiceTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroServiceItemTable>(this);
        }
    }

    /// <summary>
    /// Map with three child lists; unlike the macro tables it declares no record_lock, and
    /// SuperMapTable and TopologyMapTable inherit all of its properties, children and flags.
    /// </summary>
    public class MapTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public String EAP { get; set; }
        public Boolean default_map { get; set; }
        public String background { get; set; }
        public int? map_width { get; set; }
        public int? map_height { get; set; }
        public String background_color { get; set; }
        public int map_type_id { get; set; }
        public Boolean? geodesic { get; set; }
        public int name_format { get; set; }
        public String font { get; set; }
        public int? width { get; set; }
        public String watermark { get; set; }
        public int? watermark_position { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }

        public virtual ICollection<MapDotTable> mapdots { get; set; }
        public virtual ICollection<MapLinkTable> maplinks { get; set; }
        public virtual ICollection<MapStickerTable> mapstickers { get; set; }
        /// <summary>
        /// Child checksums go into one flat list in a fixed group order, all dots then all links
        /// then all stickers, with no marker between groups; for example two dots, one link and no
        /// stickers give three strings with the dot strings first, and each dot string already
        /// covers that dot's rules.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            // Each collection is null-checked separately, so a map with unloaded links still
            // contributes its dots and stickers.
            if (this.mapdots != null)
            {
                foreach (MapDotTable childModel in this.mapdots)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            if (this.maplinks != null)
            {
                foreach (MapLinkTable childModel in this.maplinks)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            if (this.mapstickers != null)
            {
                foreach (MapStickerTable childModel in this.mapstickers)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        /// <summary>
        /// The base form passes MapTable as the type argument; the subclasses below override only
        /// this call.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MapTable>(this, childCheckSums);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        /// <summary>
        /// LockSupported returns false, which agrees with the absence of a record_lock property on
        /// maps.
        /// </summary>
        public Boolean LockSupported() { return false; }
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
    }

    /// <summary>
    /// Adds reserved and overrides only the final helper, so the base calculateCheckSum still walks
    /// dots, links and stickers but hands SuperMapTable to the utility as the type argument.
    /// </summary>
    public class SuperMapTable : MapTable
    {
        public String reserved { get; set; }
        protected override String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<SuperMapTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// Adds ignoreHours; as with SuperMapTable, the shared child loop is reused and only the type
    /// argument of the final call changes.
    /// </summary>
    public class TopologyMapTable : MapTable
    {
        public int ignoreHours { get; set; }
        protected override String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<TopologyMapTable>(this, childCheckSums);
        }
    }
    /// <summary>
    /// A point on a map at X and Y that is both a child of MapTable and a parent of
    /// MapDotRuleTable, which is what makes the map tree two levels deep.
    /// </summary>
    public class MapDotTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String device { get; set; }
        public int type { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public String icon { get; set; }
        public String custom_text { get; set; }
        public int? display { get; set; }
        public String color { get; set; }
        public String link_to { get; set; }
        public virtual MapTable parent { get; set; }

        public virtual ICollection<MapDotRuleTable> mapdotrules { get; set; }
        /// <summary>
        /// Calls the two-argument utility directly rather than through a virtual helper, so a
        /// derived dot cannot swap the type argument; a null mapdotrules yields an empty list.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (this.mapdotrules != null)
            {
                foreach (MapDotRuleTable childModel in this.mapdotrules)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return RalriTor.Helper.Utilities.calculateCheckSum<MapDotTable>(this, childCheckSums);
        }
    }
    /// <summary>
    /// The deepest level of the map tree; its parent is the dot, not the map, and mother_uuid holds
    /// the dot's uuid.
    /// </summary>
    public class MapDotRuleTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String toolset { get; set; }
        public String rule { get; set; }
        public virtual MapDotTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MapDotRuleTable>(this);
        }
    }


    /// <summary>
    /// Joins two endpoints, each given as dot, device and port strings; it owns no rows, so its
    /// checksum covers only its own properties.
    /// </summary>
    public class MapLinkTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String link { get; set; }
        public String dot_1 { get; set; }
        public String device_1 { get; set; }
        public String port_1 { get; set; }
        public String dot_2 { get; set; }
        public String device_2 { get; set; }
        public String port_2 { get; set; }

        public String devices_in_between { get; set; }
        public int type { get; set; }
        public Boolean ignore_flag { get; set; }
        public String comment { get; set; }
        public virtual MapTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MapLinkTable>(this);
        }
    }

    /// <summary>
    /// A text note placed at X and Y on a map; the last write time is optional, and the checksum
    /// covers only the sticker.
    /// </summary>
    public class MapStickerTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String text { get; set; }
        public String owner { get; set; }
        public DateTime? last_write_time { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public String color { get; set; }
        public String font { get; set; }
        public virtual MapTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MapStickerTable>(this);
        }
    }

    /// <summary>
    /// A single key/value setting whose unique key is key_name rather than name; it supports the
    /// standard header but declares no lock.
    /// </summary>
    public class ConfigTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String key_name { get; set; }
        public String key_value { get; set; }
        public int key_type { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// ConfigTable has no child rows, so the one-argument overload is used.
        /// </summary>
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<ConfigTable>(this);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return false; }
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("key_name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
    }

    /// <summary>
    /// Implements COPIA_Object but opts out of both header and lock, so it declares neither
    /// record_header nor record_lock and, unlike the other tables here, has no RowVersion.
    /// </summary>
    public class EventArchiveTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String Relator { get; set; }
        public String Machine { get; set; }
        public String RuleCategory { get; set; }
        public String Rule { get; set; }
        public String Port { get; set; }
        public String Keywords { get; set; }
        public int Priority { get; set; }
        public String CustomPriorityText { get; set; }
        public String Application { get; set; }
        public String Scheduler { get; set; }
        public String Engine { get; set; }
        public DateTime AlertTimeUtc { get; set; }
        public DateTime RecordTimeUtc { get; set; }
        public String ShortDescription { get; set; }
        public String LongDescription { get; set; }
        public int? Severity { get; set; }
        public String ConsoleComment { get; set; }
        public int Status { get; set; }
        public String AlertMemo { get; set; }
        public DateTime? AnswerTimeUtc { get; set; }
        public String Memo { get; set; }
        public String Operator { get; set; }
        public DateTime? AlertFireTimeUtc { get; set; }
        public String AGMonitoringGroup { get; set; }
        public DateTime? OperatorTimeUtc { get; set; }
        public String AGRecipients { get; set; }
        public String Vendor { get; set; }


        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<EventArchiveTable>(this);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return false; }
        public Boolean LockSupported() { return false; }
        /// <summary>
        /// Returns an empty array, so this type names no unique property.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }
    }

    /// <summary>
    /// A fired event row whose unique key is instance_uuid rather than uuid or event_uuid; it
    /// supports the header but declares no lock.
    /// </summary>
    public class EventFiredTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public Guid event_uuid { get; set; }
        public Guid instance_uuid { get; set; }
        public String Relator { get; set; }
        public String RuleCategory { get; set; }
        public String Category { get; set; }
        public String Subategory { get; set; }
        public String Rule { get; set; }
        public String Machine { get; set; }
        public String Keywords { get; set; }
        public Boolean SLA { get; set; }
        public DateTime AlertTimeUtc { get; set; }
        public DateTime RecordTimeUtc { get; set; }
        public DateTime? AlertFireTimeUtc { get; set; }
        public int? AlertOKCount { get; set; }
        public int? AlertFailedCount { get; set; }
        public String Vendor { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<EventFiredTable>(this);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return false; }
        /// <summary>
        /// The one key returned is the instance_uuid property name.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("instance_uuid");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
    }

    /// <summary>
    /// Supports both header and lock, but like the archive table names no unique key.
    /// </summary>
    public class KBTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String application { get; set; }
        public String machine { get; set; }
        public String machine_type { get; set; }
        public String rule { get; set; }
        public String vendor { get; set; }
        public String content { get; set; }
        public String author { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<KBTable>(this);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();

    }
    /// <summary>
    /// Program macro with the usual name key, header and lock; its items in macroprogramitems use
    /// lowercase name, parameter and rank.
    /// </summary>
    public class MacroProgramTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }
        public virtual ICollection<MacroProgramItemTable> macroprogramitems { get; set; }
        /// <summary>
        /// The same null-tolerant, bottom-up checksum as the other macros, over macroprogramitems.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (this.macroprogramitems != null)
            {
                foreach (MacroProgramItemTable childModel in this.macroprogramitems)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroProgramTable>(this, childCheckSums);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }

    /// <summary>
    /// One entry of a program macro, linked by mother_uuid; its checksum covers only itself.
    /// </summary>
    public class MacroProgramItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String name { get; set; }
        public String parameter { get; set; }
        public int rank { get; set; }
        public virtual MacroProgramTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroProgramItemTable>(this);
        }
    }

    /// <summary>
    /// Account macro laid out like the program macro, with items in macroaccountitems.
    /// </summary>
    public class MacroAccountTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }
        public virtual ICollection<MacroAccountItemTable> macroaccountitems { get; set; }
        /// <summary>
        /// Builds one child string per account item before calling the overridable helper.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (this.macroaccountitems != null)
            {
                foreach (MacroAccountItemTable childModel in this.macroaccountitems)
                {
                    childCheckSums.Add(childModel.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroAccountTable>(this, childCheckSums);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }

    /// <summary>
    /// Account entry with a name, type and rank, plus the link back to its macro.
    /// </summary>
    public class MacroAccountItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String name { get; set; }
        public int type { get; set; }
        public int rank { get; set; }
        public virtual MacroAccountTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroAccountItemTable>(this);
        }
    }

    /// <summary>
    /// Matches the other macro tables in key, header and lock, but keeps its content in the single
    /// definition string instead of child rows, so its checksum uses the one-argument overload.
    /// </summary>
    public class MacroUserTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public String definition { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public Boolean bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        [Timestamp]
        public byte[] RowVersion { get; set; }

        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<MacroUserTable>(this);
        }
        public Boolean UseBigIntId() { return false; }
        public Boolean StandardHeaderSupported() { return true; }
        public Boolean LockSupported() { return true; }
        /// <summary>
        /// As with the other macros, name is the only unique key.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            var uniqueKeys = new List<String>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
}
