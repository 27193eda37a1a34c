using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using BrireVia;

namespace TelbeTia
{
    [DataContract]
    [Serializable]
    public class OmegaEasyAutomator : OmegaDbObject
    {
        // general
        [DataMember]
        public string assign_to { get; set; }
        [DataMember]
        public string execute_time { get; set; }    // default to DateTime.Now in MOM database with format of DateTime.Now.ToString("yyyy-MM-dd")
        // repatition, use web site to set correct param when creat new task, and give some defautl if user input not wished value
        [DataMember]
        public int? repeat_every { get; set; }       // Null=no repeat, 0=ignore "Repeat Until", 1-x means repeat every 1-x [repeat_every_unit]s until [repeat_until]
        [DataMember]
        public int repeat_every_unit { get; set; }        // DrareVel.TimeUnit
        [DataMember]
        public string repeat_until { get; set; }     // "" means repeat until TM stop. in MOM DB stored as DateTime.Now.ToString("yyyy-MM-dd")
        [DataMember]
        public string calendar { get; set; }         // "" means daily calendar.  Must be a day in the future if "Repeat Until" is specified. in MOM DB stored as DateTime.Now.ToString("yyyy-MM-dd")

        // email rule
        [DataMember]
        public int EmailType { get; set; }   // DrareVel.TaskEmailType
        [DataMember]
        public int Importance { get; set; }  // ".NET MailPriority": System.Net.Mail.MailPriority
        [DataMember]
        public string email_report_to { get; set; }  // multiple using ";" seperated.   Empty = ignore (set it to task's RecipientTo)
        [DataMember]
        public string email_report_cc { get; set; }  // multiple using ";" seperated.   Empty = ignore (set it to task's RecipientCc)
        [DataMember]
        public string email_report_bcc { get; set; }  // multiple using ";" seperated.   Empty = ignore (set it to task's RecipientBcc)
        [DataMember]
        public string subject { get; set; }          
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public bool include_runtime_messages { get; set; }
        [DataMember]
        public bool send_as_attachment { get; set; }
        [DataMember]
        public string unc_path { get; set; }         // Empty = \\Engine\Data\TaskName (log)
        [DataMember]
        public int export_format { get; set; }                 // DrareVel.TaskEmailFormat: 0=none, 1=Excel, 2=HTML, 3=RTF, 4=CSV, 5=Text/PDF(not used now), 6=TIFF, 7=XML
        [DataMember]
        public bool send_single_message { get; set; }
        [DataMember]
        public bool append_timestamp { get; set; }
        [DataMember]
        public bool use_plain_text { get; set; }
    }
}
