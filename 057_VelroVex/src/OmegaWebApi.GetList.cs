/*
 * Builds a name-sorted list of OmegaDbObject summaries of the rule records read through
 * PelvatraOmegaforSNMP_COPIA, limited to one rule type chosen by the caller's type string. A null
 * or empty string is turned into "*", which reads rows through the base OmegaSDKRuleTable and
 * takes each row's type from GetRuleTypeString. Any other recognised code reads rows through Query
 * with the matching rule table type plus OmegaSDKRuleTable, then stamps that same code as the
 * type. Every branch copies the same nine header and rule fields, and an unrecognised code throws
 * MyUserException instead of returning an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using log4net;
using GarroLia;
using BrireVia;
using RalriTor;
using GarraTo;
using SynoRa.Models;
using TellaVo;


namespace VelroVex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        //************************************************************* 
        //**********  OMEGA WEB API     ***********
        //************************************************************* 

        public List<OmegaDbObject> GetList(String type)
        {


            // Only the "*" branch fills this list; every other branch builds and returns its own
            // list from a query expression, so retList stays empty on those paths.
            List<OmegaDbObject> retList = new List<OmegaDbObject>();
            // Only null and "" are caught here; a whitespace string such as " " is not empty,
            // passes through ToUpper unchanged and ends in the default branch's exception.
            if (string.IsNullOrEmpty(type))
            {
                // GetList(null), GetList("") and GetList("*") therefore all take the same branch
                // and return the same kind of list.
                type = "*";
            }

            // Upper-casing the input makes matching case-insensitive, so "snmpTrap" becomes
            // "SNMPTRAP" and selects that branch. Labels are whole-string matches, so "SNMP" never
            // selects "SNMPTRAP" or the reverse. The upper-cased value is not stored back, so the
            // default branch still sees the caller's original casing.
            switch (type.ToUpper())
            {

                // Tutti
                case "*":
                    // Reads rows through the base OmegaSDKRuleTable type rather than a specific
                    // rule table type, and passes the same null argument that every typed branch
                    // passes to Query.
                    foreach (OmegaSDKRuleTable dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleTable>(null))
                    {
                        // Unlike the typed branches, the type field here is worked out per row by
                        // GetRuleTypeString, and create_domain is read after viewing the row as
                        // RalriTor.OmegaSDKRuleTableBase, while the other header fields are read
                        // straight from dr.
                        OmegaDbObject o = new OmegaDbObject
                        {
                            uuid = dr.uuid,
                            create_time_utc = dr.record_header.create_time_utc,
                            create_domain = ((RalriTor.OmegaSDKRuleTableBase)dr).record_header.create_domain,
                            create_user = dr.record_header.create_user,
                            modify_time_utc = dr.record_header.modify_time_utc,
                            bundled = dr.bundled,
                            name = dr.name,
                            description = dr.description,
                            folderPath = dr.folderPath,
                            type = GetRuleTypeString(dr)
                        };

                        // Rows are added in the order the query yields them; sorting happens only
                        // on return, so retList itself stays in query order.
                        retList.Add(o);

                    }
                    // OrderBy is a stable sort with the default string comparer, so rows with
                    // equal names keep their query order and any null name sorts first; ToList
                    // returns a new sorted list, and an empty query gives an empty list, not null.
                    return retList.OrderBy(m => m.name).ToList();

                // OmegaSDKRulePSTable
                case "PS":
                    // Query is called with the rule table type first and OmegaSDKRuleTable second,
                    // and each resulting row exposes the shared header and rule fields. ToList at
                    // the end runs the whole query and sort before the method returns.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // The projection matches the one in the "*" branch field for
                                // field; only type differs, fixed to the literal "PS", which
                                // equals this case label, so a returned type can be passed back
                                // into GetList to select the same branch.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "PS"
                            }).OrderBy(m => m.name).ToList();

                // DeviceMagicPortTable
                case "DEVICEMAGICPORT":
                    // A caller passing "DeviceMagicPort" in any casing lands here; rows come from
                    // OmegaSDKRuleDeviceMagicPortTable and are tagged "DEVICEMAGICPORT".
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleDeviceMagicPortTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Same field copy as the other branches; the hard-coded type
                                // string must stay equal to the case label above for the round
                                // trip through GetList to hold.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "DEVICEMAGICPORT"
                            }).OrderBy(m => m.name).ToList();

                // CISCORemoteAccessVPNActivityTable
                case "CISCOREMOTEACCESSVPNACTIVITY":
                    // Reads OmegaSDKRuleCISCORemoteAccessVPNActivityTable rows;
                    // "CiscoRemoteAccessVpnActivity" upper-cases to this label and selects it.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleCISCORemoteAccessVPNActivityTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Type is stamped as the case label, not derived from the row as
                                // in the "*" branch.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "CISCOREMOTEACCESSVPNACTIVITY"
                            }).OrderBy(m => m.name).ToList();

                // CISCORemoteAccessVPNGlobalStatisticsTable
                case "CISCOREMOTEACCESSVPNGLOBALSTATISTICS":
                    // Reads OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable rows, sorted by
                    // name like every other branch.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Field copy is identical to the other typed branches; only the
                                // type literal changes.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "CISCOREMOTEACCESSVPNGLOBALSTATISTICS"
                            }).OrderBy(m => m.name).ToList();

                // CISCORemoteAccessVPNLogonFailureTable
                case "CISCOREMOTEACCESSVPNLOGONFAILURE":
                    // Reads OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable rows; no rows yields
                    // an empty list rather than an exception.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // The type literal repeats the case label so results can be fed
                                // back into GetList.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "CISCOREMOTEACCESSVPNLOGONFAILURE"
                            }).OrderBy(m => m.name).ToList();

                // CISCOVPNTunnelGlobalStatisticsTable
                case "CISCOVPNTUNNELGLOBALSTATISTICS":
                    // Reads OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable rows through the same
                    // Query call shape as the other typed branches.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Same nine copied fields; type is the fixed string
                                // "CISCOVPNTUNNELGLOBALSTATISTICS".
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "CISCOVPNTUNNELGLOBALSTATISTICS"
                            }).OrderBy(m => m.name).ToList();

                // CISCOVPNTunnelPeerLostTable
                case "CISCOVPNTUNNELPEERLOST":
                    // Reads OmegaSDKRuleCISCOVPNTunnelPeerLostTable rows; "CiscoVpnTunnelPeerLost"
                    // upper-cases to this label and lands here.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleCISCOVPNTunnelPeerLostTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Type is fixed to this branch's label rather than read from the
                                // row.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "CISCOVPNTUNNELPEERLOST"
                            }).OrderBy(m => m.name).ToList();

                // CISCOVPNTunnelActivityTable
                case "CISCOVPNTUNNELACTIVITY":
                    // Reads OmegaSDKRuleCISCOVPNTunnelActivityTable rows, sorted by name with the
                    // same stable ordering as the other branches.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleCISCOVPNTunnelActivityTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Field copy identical to the sibling branches; adding a field to
                                // OmegaDbObject means editing every branch, the "*" branch
                                // included.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "CISCOVPNTUNNELACTIVITY"
                            }).OrderBy(m => m.name).ToList();

                // GenericVPNTable
                case "GENERICVPN":
                    // Reads OmegaSDKRuleGenericVPNTable rows for the "GENERICVPN" code.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleGenericVPNTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Type literal matches the case label, keeping the returned type
                                // usable as a GetList argument.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "GENERICVPN"
                            }).OrderBy(m => m.name).ToList();

                // SNMP_RuleTable
                case "SNMP":
                    // Reads OmegaSDKRuleSNMPTable rows; "SNMP" is matched exactly, so "SNMPTRAP"
                    // goes to the next branch, not this one.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleSNMPTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Same projection as the other typed branches, with type fixed to
                                // "SNMP".
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "SNMP"
                            }).OrderBy(m => m.name).ToList();


                // SNMPTrapRuleTable
                case "SNMPTRAP":
                    // Reads OmegaSDKRuleSNMPTrapTable rows for the "SNMPTRAP" code.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleSNMPTrapTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // The type literal matches the case label; all other fields are
                                // copied as in every branch.
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "SNMPTRAP"
                            }).OrderBy(m => m.name).ToList();

                // DeviceConfigurationTable
                case "DEVICECONFIGURATION":
                    // Reads OmegaSDKRuleDeviceConfigurationTable rows for the
                    // "DEVICECONFIGURATION" code.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleDeviceConfigurationTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Same field copy; type is fixed to "DEVICECONFIGURATION".
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "DEVICECONFIGURATION"
                            }).OrderBy(m => m.name).ToList();
                // LINKConnectivityTable
                case "LINKCONNECTIVITY":
                    // Reads OmegaSDKRuleLINKConnectivityTable rows; "LinkConnectivity" in any
                    // casing selects this last typed branch.
                    return (from dr in PelvatraOmegaforSNMP_COPIA.Query<OmegaSDKRuleLINKConnectivityTable, OmegaSDKRuleTable>(null)
                            select new OmegaDbObject
                            {
                                // Same field copy; type is fixed to "LINKCONNECTIVITY".
                                uuid = dr.uuid,
                                create_time_utc = dr.record_header.create_time_utc,
                                create_domain = dr.record_header.create_domain,
                                create_user = dr.record_header.create_user,
                                modify_time_utc = dr.record_header.modify_time_utc,
                                bundled = dr.bundled,
                                name = dr.name,
                                description = dr.description,
                                folderPath = dr.folderPath,
                                type = "LINKCONNECTIVITY"
                            }).OrderBy(m => m.name).ToList();

                // Any upper-cased code without a matching label ends here, including
                // whitespace-only input, since "*" is caught by its own case.
                default:
                    // The type passed to the exception is the caller's original string, not the
                    // upper-cased one, because the ToUpper result was used only for matching; so
                    // "foo" is reported as "foo", not "FOO".
                    throw new MyUserException("Rule type '{0} is not supported", type);

            }

        }

    }
 }
