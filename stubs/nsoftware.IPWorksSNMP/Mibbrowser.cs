// Stand-in for the IPWorks SNMP Mibbrowser component (the library is not served by any registry here).
// Written from its caller, 085_QuameVio (LoadMib, SelectNode, ListSuccessors, ListTraps and the MibNode,
// TrapNode and ImportSymbols events): it reads SMIv1/SMIv2 module text itself - IMPORTS, OBJECT IDENTIFIER
// values, OBJECT-TYPE, MODULE-IDENTITY, OBJECT-IDENTITY, NOTIFICATION-TYPE, TRAP-TYPE and textual conventions -
// and reports the nodes and traps it finds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace nsoftware.IPWorksSNMP
{
    public class MibbrowserMibNodeEventArgs : EventArgs
    {
        public string NodeLabel { get; set; }
        public string NodeOid { get; set; }
        public int NodeType { get; set; }
        public string NodeTypeString { get; set; }
        public int NodeSyntax { get; set; }
        public string NodeSyntaxString { get; set; }
        public int NodeAccess { get; set; }
        public string NodeDescription { get; set; }
        public string NodeModuleName { get; set; }
        public string NodeFileName { get; set; }
    }

    public class MibbrowserTrapNodeEventArgs : EventArgs
    {
        public string TrapName { get; set; }
        public int SpecificTrap { get; set; }
        public string TrapEnterprise { get; set; }
        public string TrapVariables { get; set; }
        public string TrapDescription { get; set; }
        public string TrapModuleName { get; set; }
        public string TrapFileName { get; set; }
    }

    public class MibbrowserImportSymbolsEventArgs : EventArgs
    {
        public string ModuleName { get; set; }
        public string Symbols { get; set; }
        public string FileName { get; set; }
    }

    public class IPWorksSNMPMibbrowserException : Exception
    {
        public IPWorksSNMPMibbrowserException(int code, string message) : base(message) { Code = code; }
        public int Code { get; }
    }

    public delegate void OnMibNodeHandler(object sender, MibbrowserMibNodeEventArgs e);
    public delegate void OnTrapNodeHandler(object sender, MibbrowserTrapNodeEventArgs e);
    public delegate void OnImportSymbolsHandler(object sender, MibbrowserImportSymbolsEventArgs e);

    public class Mibbrowser : IDisposable
    {
        class Node
        {
            public string Label, Parent, Macro = "OBJECT IDENTIFIER", Syntax = "", Description = "", Module, File;
            public int SubId, Access;
        }

        class Trap
        {
            public string Name, Enterprise, Variables = "", Description = "", Module, File;
            public int Specific;
        }

        readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        readonly List<Trap> traps = new List<Trap>();
        readonly Dictionary<string, string> typeBase = new Dictionary<string, string>();   // type name -> its syntax
        readonly HashSet<string> loadedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> loadedModules = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        Node selected;

        static readonly string[] Roots = { "ccitt", "iso", "joint-iso-ccitt" };
        static readonly string[] Clauses = { "SYNTAX", "UNITS", "MAX-ACCESS", "ACCESS", "MIN-ACCESS", "STATUS", "DESCRIPTION", "REFERENCE",
            "INDEX", "AUGMENTS", "DEFVAL", "OBJECTS", "LAST-UPDATED", "ORGANIZATION", "CONTACT-INFO", "REVISION", "ENTERPRISE", "VARIABLES",
            "NOTIFICATIONS", "MODULE", "MANDATORY-GROUPS", "GROUP", "OBJECT", "DISPLAY-HINT", "::=" };
        static readonly string[] Macros = { "OBJECT-TYPE", "MODULE-IDENTITY", "OBJECT-IDENTITY", "NOTIFICATION-TYPE", "OBJECT-GROUP",
            "NOTIFICATION-GROUP", "MODULE-COMPLIANCE", "AGENT-CAPABILITIES" };

        public Mibbrowser()
        {
            for (int i = 0; i < Roots.Length; i++)
                nodes[Roots[i]] = new Node { Label = Roots[i], SubId = i };
        }

        /// <summary>
        /// Nothing in this stub reads this value, whereas the library uses the runtime licence to
        /// license the component.
        /// </summary>
        public string RuntimeLicense { get; set; }
        public bool ExactMatch { get; set; } = true;

        public event OnMibNodeHandler OnMibNode;
        public event OnTrapNodeHandler OnTrapNode;
        public event OnImportSymbolsHandler OnImportSymbols;

        /// <summary>Reads a module: its IMPORTS are announced first (the handler may load them), then its definitions.</summary>
        public string LoadMib(string fileName)
        {
            if (!File.Exists(fileName))
                throw new IPWorksSNMPMibbrowserException(101, "Cannot open MIB file " + fileName);
            if (!loadedFiles.Add(Path.GetFullPath(fileName)))
                return null;
            List<string> t = Tokenize(File.ReadAllText(fileName));
            int begin = t.IndexOf("BEGIN");
            if (begin < 1)
                throw new IPWorksSNMPMibbrowserException(102, "No module definition in " + fileName);
            string module = t[0];
            loadedModules.Add(module);
            int i = begin + 1;
            if (i < t.Count && t[i] == "IMPORTS")
            {
                var symbols = new List<string>();
                for (i++; i < t.Count && t[i] != ";"; i++)
                {
                    if (t[i] == "FROM")
                    {
                        string from = t[++i];
                        if (!loadedModules.Contains(from))
                            OnImportSymbols?.Invoke(this, new MibbrowserImportSymbolsEventArgs { ModuleName = from, Symbols = string.Join(", ", symbols), FileName = fileName });
                        symbols.Clear();
                    }
                    else if (t[i] != ",")
                        symbols.Add(t[i]);
                }
            }
            string file = Path.GetFullPath(fileName.Replace('\\', Path.DirectorySeparatorChar));   // reported with this system's separators
            for (; i < t.Count; i++)
                i = Definition(t, i, module, file);
            return module;
        }

        public void SelectNode(string node)
        {
            selected = nodes.Values.FirstOrDefault(n => string.Equals(n.Label, node, ExactMatch ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) || Oid(n) == node);
            if (selected == null)
                throw new IPWorksSNMPMibbrowserException(103, "Node not found: " + node);
        }

        /// <summary>Reports every node below the selected one, depth first in sub-identifier order.</summary>
        public void ListSuccessors()
        {
            if (selected == null)
                throw new IPWorksSNMPMibbrowserException(104, "No node selected");
            var children = nodes.Values.Where(n => n.Parent != null && Oid(n) != null).ToLookup(n => n.Parent);
            var stack = new Stack<Node>(children[selected.Label].OrderByDescending(n => n.SubId));
            while (stack.Count > 0)
            {
                Node n = stack.Pop();
                OnMibNode?.Invoke(this, new MibbrowserMibNodeEventArgs
                {
                    NodeLabel = n.Label, NodeOid = Oid(n), NodeType = Array.IndexOf(Macros, n.Macro) + 2, NodeTypeString = n.Macro,
                    NodeSyntax = SyntaxCode(n.Syntax), NodeSyntaxString = n.Syntax, NodeAccess = n.Access, NodeDescription = n.Description,
                    NodeModuleName = n.Module, NodeFileName = n.File,
                });
                foreach (Node c in children[n.Label].OrderByDescending(c => c.SubId))
                    stack.Push(c);
            }
        }

        /// <summary>Reports the SNMPv1 traps and SNMPv2 notifications of all loaded modules.</summary>
        public void ListTraps()
        {
            foreach (Trap tr in traps)
                OnTrapNode?.Invoke(this, new MibbrowserTrapNodeEventArgs
                {
                    TrapName = tr.Name, SpecificTrap = tr.Specific, TrapEnterprise = tr.Enterprise, TrapVariables = tr.Variables,
                    TrapDescription = tr.Description, TrapModuleName = tr.Module, TrapFileName = tr.File,
                });
        }

        public void Dispose() { }

        string Oid(Node n)
        {
            var parts = new List<int>();
            for (int depth = 0; n != null && depth < 128; depth++)
            {
                parts.Insert(0, n.SubId);
                if (n.Parent == null)
                    return Array.IndexOf(Roots, n.Label) >= 0 ? string.Join(".", parts) : null;
                nodes.TryGetValue(n.Parent, out n);
            }
            return null;
        }

        // One definition starting at t[i]; returns the index of its last token.
        int Definition(List<string> t, int i, string module, string file)
        {
            string name = t[i];
            if (i + 1 >= t.Count || !char.IsLetter(name[0]))
                return i;
            if (char.IsUpper(name[0]) && t[i + 1] == "::=")
                return TypeAssignment(t, i, name);
            if (t[i + 1] == "OBJECT" && i + 4 < t.Count && t[i + 2] == "IDENTIFIER" && t[i + 3] == "::=")
                return Value(t, i + 4, new Node { Label = name, Module = module, File = file });
            int m = Array.IndexOf(Macros, t[i + 1]);
            if (m < 0 && t[i + 1] != "TRAP-TYPE")
                return i;
            var node = new Node { Label = name, Macro = t[i + 1], Module = module, File = file };
            var trap = new Trap { Name = name, Module = module, File = file };
            int j = i + 2;
            while (j < t.Count && t[j] != "::=")
            {
                string clause = t[j];
                int end = ClauseEnd(t, j + 1);
                string text = string.Join(" ", t.GetRange(j + 1, end - j - 1));
                if (clause == "SYNTAX" && node.Syntax == "") node.Syntax = text;
                else if (clause == "MAX-ACCESS" || clause == "ACCESS") node.Access = AccessCode(text);
                else if (clause == "DESCRIPTION") node.Description = trap.Description = Unquote(t[j + 1]);
                else if (clause == "ENTERPRISE") trap.Enterprise = text;
                else if (clause == "VARIABLES" || clause == "OBJECTS") trap.Variables = text.Trim('{', '}', ' ');
                j = end;
            }
            if (j + 1 >= t.Count)
                return j;
            if (node.Macro == "TRAP-TYPE")
            {
                int.TryParse(t[j + 1], out trap.Specific);
                traps.Add(trap);
                return j + 1;
            }
            int last = Value(t, j + 1, node);
            if (node.Macro == "NOTIFICATION-TYPE")
            {
                // SNMPv1 view of a notification: its enterprise is the parent, or the grandparent below a 0 arc
                trap.Specific = node.SubId;
                trap.Enterprise = node.Parent;
                if (node.Parent != null && nodes.TryGetValue(node.Parent, out Node p) && p.SubId == 0 && p.Parent != null)
                    trap.Enterprise = p.Parent;
                traps.Add(trap);
            }
            return last;
        }

        // { parent n } or { iso org(3) dod(6) 1 }: the named arcs on the way become nodes too.
        int Value(List<string> t, int i, Node node)
        {
            if (t[i] != "{")
                return i;
            int close = t.IndexOf("}", i);
            var arcs = new List<string>();
            for (int k = i + 1; k < close; k++)
            {
                if (t[k] == "(" && k + 2 < close) { arcs[arcs.Count - 1] += "(" + t[k + 1] + ")"; k += 2; }
                else arcs.Add(t[k]);
            }
            string parent = null;
            for (int k = 0; k < arcs.Count; k++)
            {
                string arc = arcs[k];
                int paren = arc.IndexOf('(');
                string label = paren > 0 ? arc.Substring(0, paren) : arc;
                bool number = int.TryParse(paren > 0 ? arc.Substring(paren + 1, arc.Length - paren - 2) : arc, out int sub);
                if (k == arcs.Count - 1)
                {
                    node.Parent = parent;
                    node.SubId = sub;
                    nodes[node.Label] = node;
                }
                else if (k == 0 && !number)
                    parent = label;
                else
                {
                    string inner = paren > 0 || !number ? label : parent + "." + sub;
                    if (!nodes.ContainsKey(inner))
                        nodes[inner] = new Node { Label = inner, Parent = parent, SubId = sub, Module = node.Module, File = node.File };
                    parent = inner;
                }
            }
            return close;
        }

        int TypeAssignment(List<string> t, int i, string name)
        {
            int j = i + 2;
            if (j < t.Count && t[j] == "TEXTUAL-CONVENTION")
            {
                int s = t.IndexOf("SYNTAX", j);
                if (s > 0)
                {
                    int end = ClauseEnd(t, s + 1);
                    typeBase[name] = string.Join(" ", t.GetRange(s + 1, end - s - 1));
                    return end - 1;
                }
                return j;
            }
            if (j < t.Count && t[j] == "[")
                j = t.IndexOf("]", j) + 1;
            if (j < t.Count && t[j] == "IMPLICIT")
                j++;
            if (j < t.Count)
                typeBase[name] = t[j] == "OCTET" || t[j] == "OBJECT" ? t[j] + " " + t[j + 1] : t[j];
            if (j < t.Count && t[j] == "SEQUENCE" && t[j + 1] == "{")
                return t.IndexOf("}", j);
            return j;
        }

        // A clause's value runs to the next clause keyword, braces and parentheses kept whole.
        static int ClauseEnd(List<string> t, int j)
        {
            int depth = 0;
            for (; j < t.Count; j++)
            {
                if (t[j] == "{" || t[j] == "(") depth++;
                else if (t[j] == "}" || t[j] == ")") depth--;
                else if (depth == 0 && Array.IndexOf(Clauses, t[j]) >= 0 && !(t[j] == "OBJECT" && j + 1 < t.Count && t[j + 1] == "IDENTIFIER"))
                    return j;
            }
            return j;
        }

        int SyntaxCode(string syntax)
        {
            for (int depth = 0; depth < 16 && !string.IsNullOrEmpty(syntax); depth++)
            {
                string head = syntax.Split(' ', '(', '{')[0];
                switch (head)
                {
                    case "INTEGER": case "Integer32": return 2;
                    case "BITS": return 3;
                    case "OCTET": return 4;
                    case "OBJECT": return 6;
                    case "SEQUENCE": return syntax.StartsWith("SEQUENCE OF") ? 15 : 16;
                    case "NetworkAddress": return 21;
                    case "IpAddress": return 64;
                    case "Counter": case "Counter32": return 65;
                    case "Gauge": case "Gauge32": case "Unsigned32": return 66;
                    case "TimeTicks": return 67;
                    case "Opaque": return 68;
                    case "Counter64": return 70;
                }
                if (!typeBase.TryGetValue(head, out syntax))
                    break;
            }
            return 59;
        }

        static int AccessCode(string access)
        {
            switch (access)
            {
                case "not-accessible": return 1;
                case "read-only": return 2;
                case "read-create": return 3;
                case "read-write": return 4;
                case "write-only": return 5;
                case "accessible-for-notify": return 6;
                default: return 0;
            }
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' ? s.Substring(1, s.Length - 2) : s;

        // Words, numbers, quoted strings, "::=", ".." and single punctuation; "--" comments dropped.
        static List<string> Tokenize(string text)
        {
            var t = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    int end = text.IndexOf("--", i + 2);
                    int eol = text.IndexOf('\n', i + 2);
                    if (eol < 0) eol = text.Length;
                    i = end >= 0 && end < eol ? end + 2 : eol;
                    continue;
                }
                if (c == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0) end = text.Length - 1;
                    t.Add(text.Substring(i, end - i + 1));
                    i = end + 1;
                    continue;
                }
                if (string.CompareOrdinal(text, i, "::=", 0, 3) == 0) { t.Add("::="); i += 3; continue; }
                if (string.CompareOrdinal(text, i, "..", 0, 2) == 0) { t.Add(".."); i += 2; continue; }
                if (char.IsLetterOrDigit(c))
                {
                    var sb = new StringBuilder();
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' ||
                           (text[i] == '-' && i + 1 < text.Length && text[i + 1] != '-' && char.IsLetterOrDigit(text[i + 1]))))
                        sb.Append(text[i++]);
                    t.Add(sb.ToString());
                    continue;
                }
                t.Add(c.ToString());
                i++;
            }
            return t;
        }
    }
}
