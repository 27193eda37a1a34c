/*
 * Extension methods over the IPWorks SNMP manager that read single values with GET and GETNEXT,
 * then walk table columns to collect a device's bridge ports, interfaces, port-to-VLAN entries and
 * neighbor records. Every request goes through a retry wrapper that resends only on error code
 * 201, which the code comments call a timeout. GetSingleValue and GetNextSingleValue share the
 * manager's Objects list: each clears it, adds one object, sends, and reads the reply at index 0,
 * so calls on one manager must not overlap. Each Query walk starts GETNEXT at a column prefix,
 * takes the OID suffix of each answer as the row key, and reads sibling columns of that row with
 * GET. Results go into collections the caller supplies, and FoundNeighbor carries the neighbor
 * data.
 */
using NorviRa;
using log4net;
using nsoftware.IPWorksSNMP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net.Config;
using DrareVel;

namespace DalbeVel
{
    internal static class SnmpMgrExtensions
    {
        #region MIB-II ////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// The constants have no leading dot. This is the same form that GetSingleValue and
        /// GetNextSingleValue reduce their oid argument to with TrimStart('.'), so requests built
        /// from these constants compare directly against the OIDs in replies.
        /// </summary>
        public const string SYSDESCR_OID = "1.3.6.1.2.1.1.1.0";
        public const string SYSOBJID_OID = "1.3.6.1.2.1.1.2.0";
        public const string SYSUPTIME_OID = "1.3.6.1.2.1.1.3.0";
        public const string SYSCONTACT_OID = "1.3.6.1.2.1.1.4.0";
        public const string SYSNAME_OID = "1.3.6.1.2.1.1.5.0";
        public const string SYSLOCATION_OID = "1.3.6.1.2.1.1.6.0";

        public const string IP_ADDR_TABLE = "1.3.6.1.2.1.4.20.1";
        public const string IP_ROUTE_TABLE = "1.3.6.1.2.1.4.21.1";

        public const string IF_TABLE = "1.3.6.1.2.1.2.2.1";
        public const string IF_X_TABLE = "1.3.6.1.2.1.31.1.1.1";

        /// <summary>
        /// Table constants stop at the entry level. Callers append a column number and then a row
        /// suffix, for example DOT1DBASEBRIDGEPORT_TABLE + ".2" is walked as one column and
        /// DOT1DBASEBRIDGEPORT_TABLE + ".1" + suffix reads another column of the same row.
        /// </summary>
        public const string DOT1DBASEBRIDGEPORT_TABLE = "1.3.6.1.2.1.17.1.4.1";
        public const string DOT1DTPFDB_TABLE = "1.3.6.1.2.1.17.4.3.1";
        public const string DOT1QTPFDB_TABLE = "1.3.6.1.2.1.17.7.1.2.2.1";
        public const string DOT1QPORTVLAN_TABLE = "1.3.6.1.2.1.17.7.1.4.5.1";

        public const string IPNET2MEDIA_TABLE = "1.3.6.1.2.1.4.22.1";

        public const string VTPVLANTABLE = "1.3.6.1.4.1.9.9.46.1.3.1.1";
        public const string LLPDREMTABLE = "1.0.8802.1.1.2.1.4.1.1";
        public const string CDPCACHETABLE = "1.3.6.1.4.1.9.9.23.1.2.1.1";
        /// <summary>
        /// Each walk below uses this as a stop marker. A GETNEXT answer that exactly equals this
        /// OID ends the loop with a true result instead of being processed as a row.
        /// </summary>
        public const string SNMP_USM_MIB = "1.3.6.1.6.3.15";
        #endregion

        #region Helper //////////////////////////////////////////////////////////////

        /// <summary>
        /// Only the MacAddress and IPv4Address formats read the raw bytes in ValueB. Normal, and
        /// any other enum value that reaches the final return, gives the library's text Value
        /// unchanged.
        /// </summary>
        public static string DisplaySnmpValue(this SNMPObject result, SnmpValueDisplayFormat format )
        {
            switch (format)
            {
                case SnmpValueDisplayFormat.Normal:
                    return result.Value;
                case SnmpValueDisplayFormat.MacAddress:
                    {
                        var bytes = result.ValueB;
                        // The early return is required because Substring(1) on the empty string
                        // built from zero bytes would throw.
                        if (bytes.Length == 0)
                        {
                            return string.Empty;
                        }

                        StringBuilder sb = new StringBuilder(bytes.Length * 2);
                        foreach (var b in bytes)
                        {
                            // Each byte is written as a dash plus two uppercase hex digits. For
                            // bytes 00 1A 2B the builder holds "-00-1A-2B", and Substring(1) drops
                            // the leading dash to give "00-1A-2B".
                            sb.AppendFormat("-{0:X2}", b);
                        }

                        return sb.ToString().Substring(1);
                    }

                case SnmpValueDisplayFormat.IPv4Address:
                    {
                        var bytes = result.ValueB;
                        if (bytes.Length == 0)
                        {
                            return string.Empty;
                        }

                        StringBuilder sb = new StringBuilder(bytes.Length * 2);
                        foreach (var b in bytes)
                        {
                            sb.AppendFormat(".{0}", (int)b);
                        }

                        return sb.ToString().Substring(1);
                    }
            }
            return result.Value;
        }

        /// <summary>
        /// 這邊要照理說 Exception 會有含意, 但是 IPSnmp 沒有定義這邊的 Exception
        /// </summary>
        /// <param name="mgr"></param>
        public static void ProtectSendGetRequest(this Snmpmgr mgr, int retry)
        {
            // A negative retry is clamped to zero so the loop still sends once. In general retry =
            // N allows up to N + 1 sends.
            if (retry < 0)
            {
                retry = 0;
            }
            for (int i = 0; i <= retry; ++i)
            {
                try
                {
                    mgr.SendGetRequest();
                }
                catch (IPWorksSNMPSnmpmgrException ex)
                {
                    // Only code 201 on an attempt that is not the last is retried, after a 100 ms
                    // pause. Any other code, or a 201 on the final attempt, is rethrown to the
                    // caller. Exceptions of other types are not caught here at all.
                    if (ex.Code == 201 && i < retry ) // 201: timeout
                    {
                        System.Threading.Thread.Sleep(100);
                        continue;
                    }
                    throw ex;
                }
                // A send that succeeds leaves the loop at once. Without this break, a good request
                // would be sent again on every remaining iteration.
                break;
            }
        }
        /// <summary>
        /// 還是沒有看到把 error status 定義出來的
        /// </summary>
        /// <param name="mgr"></param>
        public static void ProtectSendGetNextRequest(this Snmpmgr mgr, int retry)
        {
            // Same retry rules as ProtectSendGetRequest, applied to GETNEXT: N retries means up to
            // N + 1 sends, and only timeouts before the last attempt are repeated.
            if (retry < 0)
            {
                retry = 0;
            }
            for (int i = 0; i <= retry; ++i)
            {
                try
                {
                    mgr.SendGetNextRequest();
                }
                catch (IPWorksSNMPSnmpmgrException ex)
                {
                    if (ex.Code == 201 && i < retry)
                    {
                        // Timeout, 再試一次看看
                        System.Threading.Thread.Sleep(100);
                        continue;
                    }
                    // A non-timeout error, or a timeout on the last allowed attempt, is passed to
                    // the caller. GetNextSingleValue then turns it into a false return.
                    throw ex;
                }
                break;
            }
        }


        /// <summary>
        /// 只做 get 命令, 查詢資料. value 會是要求的東西, 沒有的話只需要看 bNotExist
        /// </summary>
        /// <param name="mgr"></param>
        /// <param name="oid"></param>
        /// <param name="retry"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool GetSingleValue(this Snmpmgr mgr, string oid, int retry, out string value, out SNMPObjectTypes type, out bool bNotExist, SnmpValueDisplayFormat format = SnmpValueDisplayFormat.Normal)
        {
            #region Check
            // The outputs are set before any work, so every false return leaves value empty and
            // type at sotNoSuchObject unless a later step changed them. bNotExist stays false
            // unless ErrorStatus 2 is seen.
            bNotExist = false;
            value = string.Empty;
            type = SNMPObjectTypes.sotNoSuchObject; // 0x80 means invalid
            oid = oid.TrimStart('.');
            #endregion


            // Objects is state held by the manager. Clearing it first makes the request carry
            // exactly one OID, which is why the reply can be read at index 0. The value sent is
            // null, with type sotString as a placeholder.
            mgr.Objects.Clear();
            mgr.Objects.Add(new SNMPObject(oid, null, SNMPObjectTypes.sotString));
            
            try
            {
                mgr.ProtectSendGetRequest(retry);
            }
            catch
            {
                // Any exception from the send, including a timeout that survives every retry,
                // becomes a plain false with bNotExist still false. This means a caller cannot
                // tell a network failure from other errors.
                return false;
            }

            #region 處理過程
            // ErrorStatus 2 is the only status that sets bNotExist, marking the OID as absent on
            // the agent. Every other nonzero status just returns false.
            switch (mgr.ErrorStatus)
            {
                case 0: // 沒問題的情況
                    break;
                case 2: // noSuchName, oid 不存在, 代表以前查詢出來過, 但是這次要查的沒有
                    bNotExist = true;
                    return false;
                default: // 其它問題, 甚至連送出去都很困難
                    return false;
            }
            #endregion

            #region 取得資料
            if (mgr.Objects.Count <= 0)
            {
                // 出現問題， 查詢異常
                return false;
            }
            // The reply's OID must match the trimmed request exactly. Any other OID in the first
            // slot counts as a failed query.
            if (mgr.Objects[0].Oid != oid) // 不是查詢的 Oid
            {
                return false;
            }

            type = mgr.Objects[0].ObjectType;
            // Only the String, Opaque and NSAP types pass through DisplaySnmpValue, so the format
            // argument affects only them. Integers, counters and other types always return the
            // text Value. The three exception types return false, but type is already set so the
            // caller can inspect it.
            switch (type)
            {
                case SNMPObjectTypes.sotString:
                case SNMPObjectTypes.sotOpaque:
                case SNMPObjectTypes.sotNSAP:
                    value = mgr.Objects[0].DisplaySnmpValue(format);
                    break;
                case SNMPObjectTypes.sotNoSuchObject:
                case SNMPObjectTypes.sotNoSuchInstance:
                case SNMPObjectTypes.sotEndOfMibView:
                    return false;
                default:
                    value = mgr.Objects[0].Value;
                    break;
            }

            #endregion

            return true;
        }

        /// <summary>
        /// 只做 getnext 命令, 查詢下一個可以用的資料. value 會是要求的東西. 這邊 oid 如果沒給沒關係, 直接給空字串就好.
        /// </summary>
        /// <param name="mgr"></param>
        /// <param name="oid"></param>
        /// <param name="retry"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool GetNextSingleValue(this Snmpmgr mgr, string oid, bool bLongWalk, int retry, out string next_oid, out string value, out SNMPObjectTypes type, SnmpValueDisplayFormat format = SnmpValueDisplayFormat.Normal)
        {
            #region Check
            // Same flow as GetSingleValue, but it sends GETNEXT and reports in next_oid the OID
            // the agent actually returned. There is no bNotExist output: any nonzero ErrorStatus
            // simply returns false.
            next_oid = string.Empty;
            value = string.Empty;
            type = SNMPObjectTypes.sotNoSuchObject;
            oid = oid.TrimStart('.');
            #endregion

            mgr.Objects.Clear();
            mgr.Objects.Add(new SNMPObject(oid, null, SNMPObjectTypes.sotString));

            try
            {
                mgr.ProtectSendGetNextRequest(retry);
            }
            catch
            {
                return false;
            }


            #region 處理過程
            switch (mgr.ErrorStatus)
            {
                case 0: // 沒問題的情況
                    break;
                default: // 其它問題, 甚至連送出去都很困難
                    return false;
            }
            #endregion

            #region 取得資料
            if (mgr.Objects.Count <= 0)
            {
                // 出現問題， 查詢異常
                return false;
            }
            // next_oid is filled before the bounds and type checks. Callers therefore see where
            // the agent moved even when the method returns false because of an exception type or,
            // without bLongWalk, a subtree exit.
            next_oid = mgr.Objects[0].Oid;
            if (!bLongWalk)
            {
                // With bLongWalk false, the returned OID must begin with the requested one. For
                // example, a request for "1.3.6.1.2.1.1" accepts "1.3.6.1.2.1.1.5.0". Every walk
                // in this class passes true and does its own prefix test against a fixed column
                // prefix instead.
                if (next_oid.Length < oid.Length || next_oid.Substring(0, oid.Length) != oid) // 出界了
                {
                    return false;
                }
            }


            type = mgr.Objects[0].ObjectType;
            // Type handling matches GetSingleValue. The endOfMibView and noSuch types make the
            // walks below return false rather than break.
            switch (type)
            {
                case SNMPObjectTypes.sotString:
                case SNMPObjectTypes.sotOpaque:
                case SNMPObjectTypes.sotNSAP:
                    value = mgr.Objects[0].DisplaySnmpValue(format);
                    break;
                case SNMPObjectTypes.sotNoSuchObject:
                case SNMPObjectTypes.sotNoSuchInstance:
                case SNMPObjectTypes.sotEndOfMibView:
                    return false;
                default:
                    value = mgr.Objects[0].Value;
                    break;
            }

            #endregion

            return true;
        }


        #endregion

        /// <summary>
        /// Walks column .2 of the bridge-port table and, for each row, reads column .1 of the same
        /// row. It stores that value in result keyed by the walked value. It returns true when the
        /// walk ends by leaving the prefix or by a stop condition, and false on any failed GETNEXT
        /// or exception. Entries already added stay in result either way.
        /// </summary>
        public static bool QueryDeviceBridgePorts(this Snmpmgr mgr, int retry, ref Dictionary<string, string> result)
        {
            try
            {
                #region 這邊的 prefix 是查詢項目的基底, 相信查出來的東西一定臺灣這個  Oid
                // Example: the prefix is "1.3.6.1.2.1.17.1.4.1.2". A reply of
                // "1.3.6.1.2.1.17.1.4.1.2.5" yields suffix ".5", so column .1 is read at
                // "1.3.6.1.2.1.17.1.4.1.1.5".
                string prefix = SnmpMgrExtensions.DOT1DBASEBRIDGEPORT_TABLE + ".2";
                int prefix_len = prefix.Length;
                #endregion

                string oid = prefix;
                // Starting last_oid at prefix means a first answer equal to the prefix itself
                // triggers the repeat check and ends the walk, before any Substring of an empty
                // suffix.
                string last_oid = prefix; // 保證第一次一定不會等於 last_oid
                while (true)// 持續尋找, 只要在 prefix 下的就沒問題
                {
                    string next_oid;
                    string port_id;
                    SNMPObjectTypes type;

                    try
                    {
                        // A false here, including the agent reporting end of MIB view after the
                        // last row, makes the whole method return false. The only path to true is
                        // the break below.
                        if (!mgr.GetNextSingleValue(oid, true, retry, out next_oid, out port_id, out type))
                        {
                            // 無法運作或是已經抓完所有資料了
                            return false;
                        }
                        // The column check is a string prefix test on the returned OID. The first
                        // answer outside the column ends the walk normally.
                        if (next_oid.Length < prefix_len || next_oid.Substring(0, prefix_len) != prefix)
                        {
                            // 超過界線了, 離開
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    // The repeat check compares next_oid with the request made one round earlier.
                    // If the agent keeps answering the same OID X, the next round sets last_oid to
                    // X and sends X again, and the identical answer then equals last_oid and
                    // breaks. So a stuck agent costs exactly one extra request.
                    if (
                        next_oid == SnmpMgrExtensions.SNMP_USM_MIB  // 0章, 最低維護版本 (最後一道防線)
                        || next_oid == last_oid  // 抓到重複的 Oid, 不可能, 但是怕有問題才這樣...
                    )
                    {
                        // 曾遇到某些電腦全部都有這個 oid 值並且 unknown 耶
                        break;
                    }

                    #region 基本上能到這邊的所有 oid 後面的部份一定參考自 prefix

                    // Advancing oid to the returned OID is what moves GETNEXT forward. last_oid
                    // keeps the previous request for the repeat check.
                    last_oid = oid;
                    oid = next_oid;


                    // 再查數值
                    string port_id_suffix = next_oid.Substring(prefix_len);
                    string oid_2;
                    bool bNotExists;

                    // 2. MAC address
                    oid_2 = SnmpMgrExtensions.DOT1DBASEBRIDGEPORT_TABLE + ".1" + port_id_suffix;
                    string port_mac_addr;
                    if (mgr.GetSingleValue(oid_2, retry, out port_mac_addr, out type, out bNotExists, SnmpValueDisplayFormat.Normal))
                    {
                        // A failed GET skips the row silently. Rows whose walked values are equal
                        // overwrite one another, so the last one read wins.
                        result[port_id] = port_mac_addr;
                    }
                    #endregion
                }

                return true;


            }
            catch (Exception)
            { }
            return false;
        }
        /// <summary>
        /// Walks the column under prefix 1.3.6.1.2.1.2.2.1.1, one row per interface. For each row
        /// it reads description (.2), MAC (.6), speed (.5) and oper status (.8) from the same
        /// table, plus name and alias from IF_X_TABLE, and appends one port entry to result. Most
        /// GET results are ignored: a failed read leaves the empty string.
        /// </summary>
        public static bool QueryDevicePorts(this Snmpmgr mgr, int retry, ref List<OmegaCMDBXEntityPropIpDevicePort> result)
        {
            try
            {
                #region 這邊的 prefix 是查詢項目的基底, 查詢實際 port 的資料
                string prefix = "1.3.6.1.2.1.2.2.1.1";
                int prefix_len = prefix.Length;
                #endregion

                string oid = prefix;
                string last_oid = prefix; // 保證第一次一定不會等於 last_oid
                while (true)// 持續尋找, 只要在 prefix 下的就沒問題
                {
                    string next_oid;
                    string if_index;
                    SNMPObjectTypes type;
                    bool r ;
                    try
                    {
                        // As in the other walks, a false from GETNEXT aborts with false even after
                        // ports were added. Only leaving the prefix or a stop condition yields
                        // true.
                        r = mgr.GetNextSingleValue(oid, true, retry, out next_oid, out if_index, out type);
                        if (!r )
                        {
                            // 無法運作或是已經抓完所有資料了
                            return false;
                        }
                        if (next_oid.Length < prefix_len || next_oid.Substring(0, prefix_len) != prefix)
                        {
                            // 超過界線了, 離開
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    if (
                        next_oid == SnmpMgrExtensions.SNMP_USM_MIB // 0 (最後一道防線) 最低維護版本
                        || next_oid == last_oid  // 抓到重複的 Oid, 不可能, 但是怕有問題才這樣...
                    )
                    {
                        // 曾遇到某些電腦全部都有這個 oid 值並且 unknown 耶
                        break;
                    }


                    #region 基本上能到這邊的所有 oid 後面的部份一定參考自 prefix

                    last_oid = oid;
                    oid = next_oid;


                    // 再查數值
                    string if_index_suffix = next_oid.Substring(prefix_len);
                    string oid_2;
                    bool bNotExists;

                    // 1. 敘述 (ipconfig 提供的資料, 有時候只是敘述卡片...)
                    oid_2 = "1.3.6.1.2.1.2.2.1.2" + if_index_suffix;
                    string if_desc;
                    // The boolean result is ignored. GetSingleValue resets its value to the empty
                    // string on every false return, so if_desc is empty rather than stale when the
                    // read fails.
                    mgr.GetSingleValue(oid_2, retry, out if_desc, out type, out bNotExists);
                    // 2. mac 地址
                    oid_2 = "1.3.6.1.2.1.2.2.1.6" + if_index_suffix;
                    string mac_addr;
                    // The MacAddress format turns the raw bytes into dash-separated uppercase hex.
                    // An interface with no physical address gives zero bytes and therefore an
                    // empty string.
                    mgr.GetSingleValue(oid_2, retry, out mac_addr, out type, out bNotExists, SnmpValueDisplayFormat.MacAddress);
                    // 3. 速度
                    oid_2 = "1.3.6.1.2.1.2.2.1.5" + if_index_suffix;
                    string line_speed;
                    mgr.GetSingleValue(oid_2, retry, out line_speed, out type, out bNotExists);
                    Int32 ifm_speed;
                    // The speed is parsed into an int. For example, "100000000" fits and is kept.
                    // "4294967295" fails Int32 but parses as UInt32 and is capped at
                    // Int32.MaxValue, 2147483647. An empty or non-numeric string gives 0.
                    if (!Int32.TryParse(line_speed, out ifm_speed))
                        ifm_speed = UInt32.TryParse(line_speed, out _) ? Int32.MaxValue : 0;
                    // 4. oper status
                    oid_2 = "1.3.6.1.2.1.2.2.1.8" + if_index_suffix;
                    string oper_status;

                    mgr.GetSingleValue(oid_2, retry, out oper_status, out type, out bNotExists);
                    DevicePortStatus port_status;
                    // The status text is mapped as 1 to up, 2 to down and 3 to testing. Anything
                    // else, including the empty string from a failed read, becomes UNDETERMINED.
                    if (oper_status == "1") // up
                    {
                        port_status = DevicePortStatus.PORT_UP;
                    }
                    else if (oper_status == "2") // down
                    {
                        port_status = DevicePortStatus.PORT_DOWN;
                    }
                    else if (oper_status == "3") // testing
                    {
                        port_status = DevicePortStatus.PORT_TESTING;
                    }
                    else
                    {
                        port_status = DevicePortStatus.UNDETERMINED;
                    }
                    #endregion

                    #region 處理撞 IPWorks 臭 Bug 的問題 高速 porty 會因為特殊原因被 high 系列的資訊影響 !?
                    string speed = string.Empty;

                    // name
                    string if_name;
                    // fastPortSpeed is true only when the name column answers for this row, and it
                    // decides whether the IF_X_TABLE counters are tried. This OID is built from
                    // the walked value rather than the suffix. The two match when the walked value
                    // equals the row index.
                    bool fastPortSpeed = mgr.GetSingleValue(SnmpMgrExtensions.IF_X_TABLE + ".1." + if_index, retry, out if_name, out type, out bNotExists);
                    // alias
                    string if_alias;
                    mgr.GetSingleValue(SnmpMgrExtensions.IF_X_TABLE + ".18." + if_index, retry, out if_alias, out type, out bNotExists);

                    // 流入流量, 有 high 系列就用 high 系列
                    if (fastPortSpeed)
                    {
                        // The inbound figure comes from IF_X_TABLE column .6 when available. If
                        // that read fails, or the row has no name entry, it falls back to column
                        // .10 of the interface table.
                        r = mgr.GetSingleValue(SnmpMgrExtensions.IF_X_TABLE + ".6" + if_index_suffix, retry, out speed, out type, out bNotExists);
                    }
                    else
                    {
                        r = false;
                    }
                    if (r == false)
                    {
                        mgr.GetSingleValue("1.3.6.1.2.1.2.2.1.10" + if_index_suffix, retry, out speed, out type, out bNotExists);
                    }
                    try
                    {
                        var speedM = Double.Parse(speed) / 1024 / 1024;
                    }
                    catch
                    { }

                    // 流出流量, 有 high 系列就用 high 系列
                    if (fastPortSpeed)
                    {
                        // The outbound figure uses the same fallback, from IF_X_TABLE column .10
                        // to column .16 of the interface table. speed is overwritten here, so only
                        // the last value read survives the block.
                        r = mgr.GetSingleValue(SnmpMgrExtensions.IF_X_TABLE + ".10" + if_index_suffix, retry, out speed, out type, out bNotExists);
                    }
                    else
                    {
                        r = false;
                    }
                    if (r == false)
                    {
                        mgr.GetSingleValue("1.3.6.1.2.1.2.2.1.16" + if_index_suffix, retry, out speed, out type, out bNotExists);
                    }
                    try
                    {
                        var speedD = Double.Parse(speed) / 1024 / 1024;
                    }
                    catch
                    { }

                    #endregion




                    // mac_addr is never null at this point because a failed read leaves the empty
                    // string, so ToUpper cannot throw on a missing address.
                    var port = new OmegaCMDBXEntityPropIpDevicePort()
                    {
                        ifindex = if_index,
                        ifdesc = if_desc,
                        ifname = if_name,
                        ifalias = if_alias,
                        mac_address = mac_addr.ToUpper(),
                        line_speed = ifm_speed,
                        status = (int)port_status,
                    };

                    result.Add(port);

                }

                // This is reached only through a break out of the loop. Any exception thrown while
                // building a port is caught below and returns false.
                return true;
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// Walks column .1 of DOT1QPORTVLAN_TABLE and stores each walked value keyed by the row
        /// suffix without its leading dot. Like the other walks, it returns true only when the loop
        /// ends by break, and false after any failed GETNEXT.
        /// </summary>
        public static bool QueryPort2VLAN(this Snmpmgr mgr, int retry, ref Dictionary<string, string> result)
        {
            try
            {
                #region 這邊的 prefix 是查詢項目的基底, 查詢實際 port 的資料
                string prefix = SnmpMgrExtensions.DOT1QPORTVLAN_TABLE + ".1";
                int prefix_len = prefix.Length;
                #endregion

                string oid = prefix;
                string last_oid = prefix; // 保證第一次一定不會等於 last_oid
                while (true)// 持續尋找, 只要在 prefix 下的就沒問題
                {
                    string next_oid;
                    string product_name;
                    SNMPObjectTypes type;

                    try
                    {
                        // MacAddress format applies only if the agent returns a string, opaque or
                        // NSAP value. Integer values come back as their plain text.
                        if (!mgr.GetNextSingleValue(oid, true, retry, out next_oid, out product_name, out type, SnmpValueDisplayFormat.MacAddress))
                        {
                            // 無法運作或是已經抓完所有資料了
                            return false;
                        }
                        if (next_oid.Length < prefix_len || next_oid.Substring(0, prefix_len) != prefix)
                        {
                            // 超過界線了, 離開
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (
                        next_oid == SnmpMgrExtensions.SNMP_USM_MIB // 0 (最後一道防線) 最低維護版本
                        || next_oid == last_oid  // 抓到重複的 Oid, 不可能, 但是怕有問題才這樣...
                    )
                    {
                        // 曾遇到某些電腦全部都有這個 oid 值並且 unknown 耶
                        break;
                    }


                    #region 基本上能到這邊的所有 oid 後面的部份一定參考自 prefix
                    last_oid = oid;
                    oid = next_oid;
                    // 再查數值
                    var suffix = next_oid.Substring(prefix_len);
                    // Dropping the first character removes the suffix's leading dot. For example,
                    // suffix ".12" becomes key "12", and a repeated key overwrites the earlier
                    // entry.
                    string if_index_suffix = suffix.Substring(1);
                    #endregion

                    result[if_index_suffix] = product_name;
                }

                return true;
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// Cisco 專屬
        /// </summary>
        /// <param name="mgr"></param>
        /// <param name="retry"></param>
        /// <param name="neighborList"></param>
        /// <returns></returns>
        public static bool QueryCDPRemoteSystem(this Snmpmgr mgr, int retry, ref List<FoundNeighbor> neighborList)
        {
            // Walks column .6 of the neighbor cache table and, per row, reads device name (.17),
            // port (.7), address type (.3) and, for type "1", the address (.4), plus a local
            // interface index (.1). It adds one FoundNeighbor per row that has a name or an
            // address.
            try
            {
                #region 這邊的 prefix 是查詢項目的基底, 查詢鄰居 device id 的資料
                string prefix = SnmpMgrExtensions.CDPCACHETABLE + ".6";
                int prefix_len = prefix.Length;
                #endregion

                string oid = prefix;
                string last_oid = prefix; // 保證第一次一定不會等於 last_oid
                while (true)// 持續尋找, 只要在 prefix 下的就沒問題
                {
                    string next_oid;
                    string sysname;
                    SNMPObjectTypes type;
                    try
                    {
                        if (!mgr.GetNextSingleValue(oid, true, retry, out next_oid, out sysname, out type, SnmpValueDisplayFormat.Normal))
                        {
                            // 無法運作或是已經抓完所有資料了
                            return false;
                        }
                        if (next_oid.Length < prefix_len || next_oid.Substring(0, prefix_len) != prefix)
                        {
                            // 超過界線了, 離開
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    if (
                        next_oid == SnmpMgrExtensions.SNMP_USM_MIB // 0 (最後一道防線) 最低維護版本
                        || next_oid == last_oid  // 抓到重複的 Oid, 不可能, 但是怕有問題才這樣...
                    )
                    {
                        // 曾遇到某些電腦全部都有這個 oid 值並且 unknown 耶
                        break;
                    }


                    #region 基本上能到這邊的所有 oid 後面的部份一定參考自 prefix
                    // The suffix after the column prefix is reused unchanged, leading dot
                    // included, to address columns .17, .7, .3, .4 and .1 of the same row.
                    last_oid = oid;
                    oid = next_oid;
                    // 再查數值
                    var suffix = next_oid.Substring(prefix_len);
                    #endregion

                    #region 有 Sysname 的話用 sysname, 沒有的話就用 ipaddr. 沒有 sysname 應該也去掉一堆人



                    bool bNotExits;
                    string oid_2;

                    string device_name;
                    oid_2 = SnmpMgrExtensions.CDPCACHETABLE + ".17" + suffix;// device name
                    // An empty or unreadable device name falls back to the walked column .6 value,
                    // so a row is named whenever the walk returned text.
                    if (!mgr.GetSingleValue(oid_2, retry, out device_name, out type, out bNotExits, SnmpValueDisplayFormat.Normal) || string.IsNullOrEmpty(device_name))
                    {
                        device_name = sysname;// 沒有 DeviceName 就用 sysName 頂著
                    }

                    string port_id;
                    oid_2 = SnmpMgrExtensions.CDPCACHETABLE + ".7" + suffix;// port id
                    if (!mgr.GetSingleValue(oid_2, retry, out port_id, out type, out bNotExits, SnmpValueDisplayFormat.Normal))
                    {
                        port_id = string.Empty;
                    }

                    string addressType;
                    string ip;
                    oid_2 = SnmpMgrExtensions.CDPCACHETABLE + ".3" + suffix; // address type
                    if (!mgr.GetSingleValue(oid_2, retry, out addressType, out type, out bNotExits, SnmpValueDisplayFormat.Normal))
                    {
                        ip = string.Empty;
                    }
                    else if (addressType == "1")
                    {
                        oid_2 = SnmpMgrExtensions.CDPCACHETABLE + ".4" + suffix; // address
                        if (!mgr.GetSingleValue(oid_2, retry, out ip, out type, out bNotExits, SnmpValueDisplayFormat.IPv4Address))
                        {
                            ip = string.Empty;
                        }
                    }
                    else
                    {
                        ip = string.Empty;
                    }

                    // 查詢本機 interface index 給 local 用
                    string ifindex;
                    oid_2 = SnmpMgrExtensions.CDPCACHETABLE + ".1" + suffix;
                    // A failed read gives the empty string here, so local_ifindex is never null
                    // for entries from this walk.
                    if (!mgr.GetSingleValue(oid_2, retry, out ifindex, out type, out bNotExits, SnmpValueDisplayFormat.Normal))
                    {
                        ifindex = string.Empty;
                    }
                    // A row is dropped only when both the name and the address are empty. Because
                    // of the sysname fallback, that needs an empty walked value as well.
                    if (
                        string.IsNullOrEmpty(device_name) == false 
                        ||
                        string.IsNullOrEmpty(ip) == false
                    )
                    {
                        FoundNeighbor neighbor = new FoundNeighbor()
                        {
                            use_cdp = true,
                            sysname = device_name,
                            ip_address = ip,
                            local_ifindex = ifindex,
                            port_name = port_id,
                        };
                        neighborList.Add(neighbor);
                    }

                    #endregion
                }

                return true;
            }
            catch (Exception)
            { }
            return false;
        }
        /// <summary>
        /// LLDP 鄰居查詢
        /// </summary>
        /// <param name="mgr"></param>
        /// <param name="retry"></param>
        /// <param name="neighborList"></param>
        /// <returns></returns>
        public static bool QueryLLPDRemoteSystem(this Snmpmgr mgr, int retry, ref List<FoundNeighbor> neighborList)
        {
            // Walks column .9 of the LLDP remote table, which the region comment calls sysname.
            // Per row it reads chassis subtype (.4), chassis id (.5) and port (.7). Every row that
            // reaches this point is added with no filtering. Return rules match the other walks.
            try
            {
                #region 這邊的 prefix 是查詢項目的基底, 查詢鄰居 sysname 的資料
                string prefix = SnmpMgrExtensions.LLPDREMTABLE + ".9";
                int prefix_len = prefix.Length;
                #endregion

                string oid = prefix;
                string last_oid = prefix; // 保證第一次一定不會等於 last_oid
                while (true)// 持續尋找, 只要在 prefix 下的就沒問題
                {
                    string next_oid;
                    string sysname;
                    SNMPObjectTypes type;
                    try
                    {
                        if (!mgr.GetNextSingleValue(oid, true, retry, out next_oid, out sysname, out type, SnmpValueDisplayFormat.Normal))
                        {
                            // 無法運作或是已經抓完所有資料了
                            return false;
                        }
                        if (next_oid.Length < prefix_len || next_oid.Substring(0, prefix_len) != prefix)
                        {
                            // 超過界線了, 離開
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (
                        next_oid == SnmpMgrExtensions.SNMP_USM_MIB // 0 (最後一道防線) 最低維護版本
                        || next_oid == last_oid  // 抓到重複的 Oid, 不可能, 但是怕有問題才這樣...
                    )
                    {
                        // 曾遇到某些電腦全部都有這個 oid 值並且 unknown 耶
                        break;
                    }


                    #region 基本上能到這邊的所有 oid 後面的部份一定參考自 prefix
                    last_oid = oid;
                    oid = next_oid;
                    // 再查數值
                    string suffix = next_oid.Substring(prefix_len);

                    string oid_2;
                    bool bNotExits;

                    string mac_addr;
                    string chassis_subtype;
                    oid_2 = SnmpMgrExtensions.LLPDREMTABLE + ".4" + suffix;
                    // The read result is ignored. On failure chassis_subtype is the empty string,
                    // which selects Normal formatting below.
                    mgr.GetSingleValue(oid_2, retry, out chassis_subtype, out type, out bNotExits, SnmpValueDisplayFormat.Normal);
                    oid_2 = SnmpMgrExtensions.LLPDREMTABLE + ".5" + suffix;
                    // Subtype "4" makes the chassis id render as dash-separated hex bytes. Any
                    // other subtype keeps the library's text value.
                    if (!mgr.GetSingleValue(oid_2, retry, out mac_addr, out type, out bNotExits, chassis_subtype == "4" ? SnmpValueDisplayFormat.MacAddress : SnmpValueDisplayFormat.Normal))
                    {
                        mac_addr = string.Empty;
                    }

                    string port_name;
                    oid_2 = SnmpMgrExtensions.LLPDREMTABLE + ".7" + suffix;
                    if (!mgr.GetSingleValue(oid_2, retry, out port_name, out type, out bNotExits, SnmpValueDisplayFormat.Normal))
                    {
                        port_name = string.Empty;
                    }

                    // ip_address and local_ifindex are not assigned, so they stay null for these
                    // entries. Code reading FoundNeighbor can branch on use_cdp to know which
                    // fields were filled.
                    FoundNeighbor neighbor = new FoundNeighbor()
                    {
                        use_cdp = false, // 這樣之後才可以查得到 mac address 啊
                        sysname = sysname,
                        mac_address = mac_addr.ToUpper(),
                        port_name = port_name
                    };

                    neighborList.Add(neighbor);


                    #endregion
                }

                return true;
            }
            catch (Exception)
            { }
            return false;
        }

    }

    /// <summary>
    /// Plain data record filled by the two neighbor walks. Entries from the neighbor cache walk set
    /// sysname, ip_address, local_ifindex and port_name and leave mac_address unset. LLDP entries
    /// set sysname, mac_address and port_name, and use_cdp tells the two kinds apart.
    /// </summary>
    public class FoundNeighbor
    {
        /// <summary>
        /// Neighbour device name. 此時為 string 然後為空格式的話也行
        /// </summary>
        public String sysname { get; set; }
        /// <summary>
        /// Neighbor device mac address. 此時為 string 然後為空格式的話也行
        /// </summary>
        public String mac_address { get; set; }
        /// <summary>
        /// Neighbor device IP address. 此時為 string 然後為空格式的話也行
        /// </summary>
        public String ip_address { get; set; }
        /// <summary>
        /// 相對於 neighbor device 我連到的 port 名字. 此時為 string 然後為空格式的話也行
        /// </summary>
        public String port_name { get; set; } // port on neighbor
        /// <summary>
        /// 相對於自己, 就是那個跟對方連動的本機 interface index. 此時為 string 然後為空格式的話也行
        /// </summary>
        public string local_ifindex { get; set; } // interface index on myself
        /// <summary>
        /// 是否為 CDP 的人
        /// </summary>
        public bool use_cdp { get; set; } // cisco/non-cisco
    }
}
