/*
 * Finds a rule's folder-qualified display name by its uuid. It first looks in dictCache and
 * returns the entry when present. Otherwise it searches the RULE nodes of an XML resource embedded
 * in the assembly.
 */
using DrareVel;
using GarroLia;
using TellaVo;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Xml;
using RalriTor;
using BelraVio;

namespace GardeRex
{
    public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        public static string GetATFolderName(Guid uuid_AT, ref Dictionary<Guid, string> dictCache)
        {
            if (dictCache.ContainsKey(uuid_AT))
                return dictCache[uuid_AT];

            // The resource is opened and parsed anew on every call that misses dictCache.
            using (StreamReader using_dr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("GardeRex.JSON.PRODUCT.PELVATRA_FOR_COMPLIANCE.XML")))
            {
                XmlDocument dom = new XmlDocument();
                dom.Load(using_dr);
                foreach (XmlNode node in dom.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE"))
                {
                    Guid uuid_AT_tmp;
                    // RULE nodes whose uuid attribute does not parse as a Guid are skipped.
                    if (Guid.TryParse(node.Attributes["uuid"].Value, out uuid_AT_tmp))
                    {
                        if (uuid_AT_tmp == uuid_AT)
                        {
                            // path is optional and name is required. Example: path
                            // "Security\Logons" and name "Failed" give "Security\Logons\Failed";
                            // with no path the result is just "Failed".
                            string path = node.Attributes["path"]?.Value;
                            string name = node.Attributes["name"].Value;
                            if (string.IsNullOrEmpty(path))
                                return name;
                            else
                                return path + "\\" + name;
                        }
                    }
                }
            }
            // Null means no RULE node carries this uuid.
            return null;
        }
    }
}
