/*
 * Declares plain data-holder classes whose public fields each carry one record: a message-log
 * line, an object, a job, a network interface, a disk or ASP, a user, a queue, a journal entry,
 * file statistics, a job notification, or a performance reading. No class has methods or
 * constructors, so every field starts at its type's default until other code fills it. Strings,
 * ValueType and List fields begin as null, numeric fields as zero, and Boolean flags as false. The
 * classes share no state and need no call order.
 */
using System;
using System.Collections.Generic;

namespace PrineTor
{
    /// <summary>
    /// One message-log record: queue name and library, a timestamp, the sending job's number, user,
    /// name and program, the message's id, type, severity and text, and an Int32 key.
    /// </summary>
    public class CLR_OneQHSTLog
    {
        public string m_csQueueName;
        public string m_csQueueLib;
        /// <summary>
        /// Typed as System.ValueType, so any struct can be stored here boxed; it is null until
        /// assigned, and unboxing it to a struct such as DateTime throws while it is null or holds
        /// a different type.
        /// </summary>
        public System.ValueType m_dtDateTime;
        public string m_csSenderJobNum;
        public string m_csSenderJobUser;
        public string m_csSenderJobName;
        public string m_csSenderProgram;
        public string m_csMsgID;
        public string m_csMsgType;
        public string m_csMsgSev;
        public string m_csMsgText;
        public Int32 m_dwMsgKey;
    }

    /// <summary>
    /// One object entry identified by library, name and type, with its text and a size.
    /// </summary>
    public class CLR_iSeriesOSObject
    {
        public string m_csObjectLibrary;
        public string m_csObjectName;
        public string m_csObjectType;
        public string m_csObjectText;
        /// <summary>
        /// Unsigned 64-bit, so the size cannot be negative and can exceed the Int32 range used by
        /// the sizes in the ASP classes.
        /// </summary>
        public UInt64 m_ullObjectSize;
    }

    /// <summary>
    /// Job name, user and number are three separate strings, the same trio that CLR_OneQHSTLog,
    /// CLR_iSeriesCfg and CLR_iSeriesJobNotification carry.
    /// </summary>
    public class CLR_iSeriesOSJob
    {
        public string m_csJobName;
        public string m_csJobUser;
        public string m_csJobNumber;
        public string m_csJobType;
        public string m_csJobSubType;
        public string m_csJobStatus;
        public string m_csJobState;
        /// <summary>
        /// A double, so fractional values are kept; the code fixes no unit.
        /// </summary>
        public double m_dblCPU_Used;
    }

    /// <summary>
    /// One TCP/IP interface with every field, addresses included, kept as text, so nothing is
    /// parsed or validated on assignment.
    /// </summary>
    public class CLR_iSeriesTCPIPInterface
    {
        public string m_csInternetIP;
        public string m_csNetworkIP;
        public string m_csLine;
        public string m_csStatus;
        public string m_csLineType;
    }

    /// <summary>
    /// One ASP record: capacities, counts and the threshold are Int32, while types, statuses and
    /// timestamps are strings.
    /// </summary>
    public class CLR_iSeriesASP
    {
        public Int32 m_ASPNumber;
        public Int32 m_NumberDiskUnits;
        public Int32 m_TotalCapacity;
        public Int32 m_TotalAvailable;
        public Int32 m_ProtectedCapacity;
        public Int32 m_ProtectedAvailable;
        public Int32 m_UnprotectedCapacity;
        public Int32 m_UnprotectedAvailable;
        public Int32 m_SystemStorage;
        public Int32 m_OverflowStorage;
        public Int32 m_ErrorLog;
        public Int32 m_MachineLog;
        public Int32 m_MachineTrace;
        public Int32 m_DumpArea;
        public Int32 m_MicrocodeArea;
        /// <summary>
        /// Int32 like the capacities, so this percentage holds only whole numbers.
        /// </summary>
        public Int32 m_ASPThresholdPct;
        public string m_csASPType;
        public string m_csOverFlowResult;
        public string m_csEndImmedControl;
        public string m_csCompressionRecovPolicy;
        public string m_csCompressedUnitsInASP;
        public string m_csBalanceStatus;
        public string m_csBalanceType;
        /// <summary>
        /// Balance and trace times are strings rather than the boxed ValueType used by
        /// CLR_OneQHSTLog, so they carry whatever text format the producer wrote.
        /// </summary>
        public string m_csBalanceDateTime;
        public Int32 m_BalanceDataMoved;
        public Int32 m_BalanceDataRemaining;
        public Int32 m_TraceDuration;
        public string m_csTraceStatus;
        public string m_csTraceDateTime;
        public string m_csChangesWritten;
        public Int32 m_MultipleConnectionUnits;
        public Int32 m_GeographicMirrorRole;
        public Int32 m_GeographicMirrorCopyState;
        public Int32 m_GeographicMirrorCopyDataState;
    }

    /// <summary>
    /// One disk unit; m_ASPNumber matches by value the field of the same name in CLR_iSeriesASP,
    /// and nothing here links the two objects.
    /// </summary>
    public class CLR_iSeriesASPDisk
    {
        public Int32 m_ASPNumber;
        public string m_csDiskType;
        public string m_csDiskModel;
        public string m_csDiskSerial;
        public string m_csDiskResource;
        public Int32 m_DiskUnit;
        public Int32 m_DiskSizeMB;
        public Int32 m_DiskUsedMB;
        public Int32 m_DiskAvailableMB;
        public Int32 m_DiskReservedMB;
        /// <summary>
        /// The only double in this class, so the used percentage can hold fractions while the MB
        /// fields beside it are whole numbers.
        /// </summary>
        public double m_dblDiskUsedPercent;
        public string m_csMirProtected;
        public string m_csMirReported;
        public string m_csMirStatus;
        public Int32 m_UnitControl;
        public Int32 m_BlocksToMS;
        public Int32 m_BlocksFromMS;
        public Int32 m_TransferReqToMS;
        public Int32 m_TransferReqFromMS;
        public Int32 m_PermBlockTransferredFromMS;
        public Int32 m_PermBlockTransferReqFromMS;
        public Int32 m_SampleCount;
        public Int32 m_NotBusyCount;
        public string m_csCompressionStatus;
        public string m_csProtectionType;
        public string m_csCompressedUnit;
        public string m_csStgAllocRestrictedUnit;
        public string m_csAvailParitSetUnit;
        public string m_csMultipleConnectionUnit;
    }

    /// <summary>
    /// One disk resource with its tower and parity details; the flags are strings, so their values
    /// are whatever text the producer supplies.
    /// </summary>
    public class CLR_iSeriesDisk
    {
        public string m_csResource;
        public string m_csDiskFoundFlag;
        public string m_csTowerResource;
        public string m_csTowerResourceNumber;
        public string m_csNewDeviceParityFlag;
        public string m_csExistingDeviceParityFlag;
        public Int32 m_CapacityAfterParity;
        public Int32 m_DeviceParitySetNumber;
    }

    /// <summary>
    /// One user profile summary, every field text.
    /// </summary>
    public class CLR_iSeriesUser
    {
        public string m_csUser;
        public string m_csText;
        public string m_csStatus;
        public string m_csClass;
        public string m_csSpcAut;
    }

    /// <summary>
    /// One job queue with its library, status, owning subsystem library and name, and a job count
    /// that stays zero until set.
    /// </summary>
    public class CLR_iSeriesJobQ
    {
        public string m_csLib;
        public string m_csQueue;
        public string m_csStatus;
        public string m_csSubsLib;
        public string m_csSubs;
        public Int32 m_dwNumJobs;
    }

    /// <summary>
    /// Minimal subsystem record: library, name and status only.
    /// </summary>
    public class CLR_iSeriesSbs
    {
        public string m_csLib;
        public string m_csSubs;
        public string m_csStatus;
    }

    /// <summary>
    /// One output queue; the file and writer counts are Int32 and everything else is text.
    /// </summary>
    public class CLR_iSeriesOutQ
    {
        public string m_csQueueLib;
        public string m_csQueue;
        public Int32 m_NumberOfFiles;
        public string m_csStatus;
        public string m_csDescription;
        public string m_csOrderOfFiles;
        public string m_csAuthToCheck;
        public Int32 m_NumberWriters;
        public string m_csPrinterDev;
        public string m_csMsgQLib;
        public string m_csMsgQ;
    }

    /// <summary>
    /// One configuration entry; m_StatusCode and m_csStatus are separate fields, so nothing here
    /// keeps the number and its text in step.
    /// </summary>
    public class CLR_iSeriesCfg
    {
        public string m_csConfigName;
        public string m_csConfigType;
        public string m_csDescription;
        public Int32 m_StatusCode;
        public string m_csStatus;
        public Int32 m_NumberConversations;
        public string m_csAssociatedJobNum;
        public string m_csAssociatedJobUser;
        public string m_csAssociatedJobName;
    }

    /// <summary>
    /// One program product entry, all text, the version included.
    /// </summary>
    public class CLR_iSeriesProgramProduct
    {
        public string m_csResourceID;
        public string m_csOption;
        public string m_csFeatureCode;
        public string m_csDescription;
        public string m_csFeatureType;
        public string m_csVersion;
        public string m_csLibrary;
    }

    /// <summary>
    /// One entry pairing a user with an object's name, library, type, attribute and text, plus two
    /// ASP strings.
    /// </summary>
    public class CLR_iSeriesProgramAdopt
    {
        public string m_csUser;
        public string m_csObjectName;
        public string m_csObjectLibrary;
        public string m_csObjectType;
        public string m_csObjectAttr;
        public string m_csObjectText;
        public string m_csProgramASP;
        public string m_csLibraryASP;
    }

    /// <summary>
    /// One user entry with activity details: dates are strings, the day and attempt counts are
    /// Int32, and the password state is a Boolean.
    /// </summary>
    public class CLR_iSeriesInactUser
    {
        public string m_csUser;
        public string m_csText;
        public string m_csCreationDateTime;
        public string m_csChangeDateTime;
        public string m_csLastUsedDateTime;
        public Int32 m_dwDaysUsed;
        public string m_csStatus;
        public string m_csLastSignonDateTime;
        public string m_csLastPasswordChangeDateTime;
        /// <summary>
        /// Defaults to false, so an object never assigned reads as not expired.
        /// </summary>
        public Boolean m_bPasswordExpired;
        public Int32 m_dwInvalidSignonAttempts;
        public string m_csWarningReason;
    }

    /// <summary>
    /// One network connection; ports are UInt32 and byte counters UInt64, so none of them can hold
    /// a negative value.
    /// </summary>
    public class CLR_iSeriesNETStatus
    {
        public string m_csRemoteIP;
        public UInt32 m_dwRemotePort;
        public string m_csLocalIP;
        public UInt32 m_dwLocalPort;
        public string m_csConnectionType;
        public string m_csConnectionState;
        public string m_csAssociatedUser;
        /// <summary>
        /// Idle time as a double, allowing fractional seconds.
        /// </summary>
        public double m_dblIdleSecs;
        public UInt64 m_ullBytesOut;
        public UInt64 m_ullBytesIn;
    }

    /// <summary>
    /// One journal entry: fixed header strings, a boxed timestamp, and three lists describing
    /// entry-specific fields.
    /// </summary>
    public class CLR_iSeriesJournalEntry
    {
        public string m_csJOENTL;
        public string m_csJOSEQN;
        public string m_csJOCODE;
        public string m_csJOENTT;
        /// <summary>
        /// Boxed timestamp with the same null and unboxing rules as m_dtDateTime in CLR_OneQHSTLog.
        /// </summary>
        public System.ValueType m_dtJOTSTP;
        public string m_csJOJOB;
        public string m_csJOUSER;
        public string m_csJONBR;
        public string m_csJOPGM;
        public string m_csJOPGMLIB;
        public string m_csJOPGMDEV;
        public string m_csJOPGMASP;
        public string m_csJOUSPF;
        public string m_csJOSYNM;
        public string m_csJOSYSSEQ;
        public string m_csJORCV;
        public string m_csJORCVLIB;
        public string m_csJORCVDEV;
        public string m_csJORCVASP;
        public string m_csJOARM;
        public string m_csJOTHD;
        public string m_csJOTHDX;
        public string m_csJOADF;
        public string m_csJORPORT;
        public string m_csJORADR;
        /// <summary>
        /// The three lists run in parallel, index i in each giving one field's name, type and
        /// value; nothing enforces equal lengths, and all three are null until assigned, so they
        /// must be created before Add is called.
        /// </summary>
        public List<string> m_arrayESD_FieldName;
        public List<string> m_arrayESD_FieldType;
        public List<string> m_arrayESD_FieldValue;
    }

    /// <summary>
    /// One file member's statistics; the counters are UInt64 while the ASP and record-length fields
    /// are Int32.
    /// </summary>
    public class CLR_iSeriesDB2Statistics
    {
        public string m_csMBFILE;
        public string m_csMBLIB;
        public string m_csMBTXT;
        public string m_csMBFTYP;
        public string m_csMBFILA;
        public Int32 m_MBASP;
        public string m_csMBDTAT;
        public string m_csMBCRTDT;
        public string m_csMBCHGDT;
        public string m_csMBUSEDT;
        public string m_csMBEXTRN;
        public string m_csMBNAME;
        public Int32 m_MBMXRL;
        public UInt64 m_ullMBRCDC;
        public UInt64 m_ullMBCURI;
        public UInt64 m_ullMBNDTR;
        public UInt64 m_ullMBDSZ2;
        public UInt64 m_ullMBIXNT;
        public UInt64 m_ullMBNACC;
        public UInt64 m_ullMBOPOP;
        public UInt64 m_ullMBCLOP;
        public UInt64 m_ullMBWROP;
        public UInt64 m_ullMBUPOP;
        public UInt64 m_ullMBDLOP;
        public UInt64 m_ullMBLRDS;
        public UInt64 m_ullMBPRDS;
        public UInt64 m_ullMBCROP;
        public UInt64 m_ullMBDSCP;
        public UInt64 m_ullMBRGOP;
        public UInt64 m_ullMBAPBL;
        public UInt64 m_ullMBACLR;
        public UInt64 m_ullMBACPR;
        public UInt64 m_ullMBISZ2;
    }

    /// <summary>
    /// One job notification carrying the same job name, user, number, type, subtype, status and
    /// state fields as CLR_iSeriesOSJob, plus four boxed timestamps, queue, submitter, accounting
    /// and end-reason text.
    /// </summary>
    public class CLR_iSeriesJobNotification
    {
        public string m_csNotificationType;
        public string m_csJobName;
        public string m_csJobUser;
        public string m_csJobNumber;
        public string m_csType;
        public string m_csSubType;
        public string m_csStatus;
        public string m_csState;
        /// <summary>
        /// Each of these four timestamps is a boxed ValueType that stays null until set, so check
        /// it before unboxing.
        /// </summary>
        public System.ValueType m_dtEntered;
        public System.ValueType m_dtActive;
        public System.ValueType m_dtScheduled;
        public System.ValueType m_dtEnded;
        public string m_csJobQueue;
        public string m_csJobQueueLib;
        public string m_csSubmitterJobName;
        public string m_csSubmitterJobUser;
        public string m_csSubmitterJobNumber;
        public string m_csAccounting;
        public string m_csEndReason;
    }

    /// <summary>
    /// One performance reading keyed by object, counter and instance names, with a numeric metric
    /// and a bFINA flag that starts false when unassigned.
    /// </summary>
    public class CLR_PerfVar
    {
        public string ObjectName;
        public string CounterName;
        public string InstanceName;
        public double metric;
        public Boolean bFINA;
    }

    /// <summary>
    /// Same key fields and bFINA flag as CLR_PerfVar, but the reading is the string value instead
    /// of a double metric.
    /// </summary>
    public class CLR_TextVal
    {
        public string ObjectName;
        public string CounterName;
        public string InstanceName;
        public string value;
        public Boolean bFINA;
    }
};
