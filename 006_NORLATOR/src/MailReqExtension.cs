/*
 * Turns a mail request's attachment data into lists a sender can use. Ordinary attachments are
 * file paths taken as given, with display names mapped by path. Base64 temporary attachments are
 * decoded into uniquely named files in the system temp folder and added to the same lists. Those
 * temp paths are also returned on their own so the caller can delete them after sending, as
 * nothing here removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using AAMWO;
using log4net;
using System.Reflection;

using DrareVel;

namespace NORLATOR
{
    internal static class MailReqExtension
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Attachment and embedded image are the same.
        // We convert the temp attachment to the actual attachment and delete them later.
        public static void PrepareAttachments(this MailWOReq req, out List<string> attachments, out Dictionary<string, string> attachmentnames, out List<string> tempAttachments)
        {
            // A new list is built, so adding temp files below leaves req.arrAttachment unchanged.
            attachments = req.arrAttachment != null ? req.arrAttachment.ToList() : new List<string>();
            attachmentnames = new Dictionary<string, string>();
            tempAttachments = new List<string>();

            if (req.arrAttachment != null && req.arrAttachmentName != null)
            {
                // Paths and names pair by index and the loop stops at the shorter list, so an
                // extra path gets no display name.
                for (int i = 0; i < req.arrAttachment.Count && i < req.arrAttachmentName.Count; ++i)
                {
                    string attchName = req.arrAttachmentName[i];
                    string attch = req.arrAttachment[i];

                    if (!string.IsNullOrEmpty(attchName))
                    {
                        // Empty names are skipped; a path listed twice keeps its last non-empty
                        // name.
                        attachmentnames[attch] = attchName;
                    }
                }
            }
                    
            if (req.arrTempAttachment.Count > 0)
            {
                // We don't really care if the temporary folder is destroyed or deleted by something else.
                string tempDir = Path.GetTempPath();
                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }
                if (!tempDir.EndsWith("\\"))
                {
                    tempDir += "\\";
                }

                int cnt = req.arrTempAttachment.Count();

                for (int i = 0; i < cnt; ++i)
                {
                    string tempAttchName = req.arrTempAttachmentName[i];
                    // The GUID prefix stops two temp attachments with the same name from
                    // overwriting each other, e.g. two "a.pdf" become "<guid1>_a.pdf" and
                    // "<guid2>_a.pdf".
                    string attchPathPrefix = tempDir + Guid.NewGuid().ToString() + "_";
                    string actualAttchPathFile = attchPathPrefix + tempAttchName;

                    try
                    {
                        // GetFileName drops any directory part of the supplied name so the file
                        // stays inside tempDir, while the full supplied name is kept as the
                        // display name.
                        actualAttchPathFile = attchPathPrefix + Path.GetFileName(tempAttchName);
                        File.WriteAllBytes(actualAttchPathFile, System.Convert.FromBase64String(req.arrTempAttachment[i]));
                        tempAttachments.Add(actualAttchPathFile);
                        attachments.Add(actualAttchPathFile);
                        attachmentnames[actualAttchPathFile] = tempAttchName;
                    }
                    catch (Exception ex)
                    {
                        // Bad base64 or a write error skips only this item: it is logged and added
                        // to no list.
                        log.ErrorFormat("Failed to generate temporary attachment file: {0} ({1})", actualAttchPathFile, ex.ExceptionSimpleToString());
                    }
                }
            }
        }
    }
}
