/*
 * Parses a line-per-token condition text into a binary tree of AND and OR nodes and evaluates that
 * tree against a node and a data object. Parse(string) cleans the text into trimmed, non-empty
 * lines and hands them to the recursive Parse(string[]), which builds nodes through the subclass's
 * NewLogicFormula and ParseUnit. IsTrue walks the finished tree, and the subclass's IsUnitTrue
 * decides each leaf. Utc2LocalTime is a separate helper that fills its time zone cache on the
 * first call and reuses it afterwards.
 */
using NorviRa;
using DrareVel;
using BrireVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TellaVo
{
    public abstract class LogicFormula
    {
        public abstract LogicFormula NewLogicFormula();
        protected abstract bool IsUnitTrue(OmegaCMDBXEntity node, object data);
        protected abstract void ParseUnit(string value);

        public LogicFormulaType logic { get; set; }
        public LogicFormula left { get; set; }
        public LogicFormula right { get; set; }

        /// <summary>
        /// An AND or OR node with a null child uses GetDefaultValue in its place; EMPTY and any
        /// other type also return that default. Both operators short-circuit, so the right subtree
        /// is skipped when the left alone decides.
        /// </summary>
        public bool IsTrue(OmegaCMDBXEntity node, object data)
        {
            switch (this.logic)
            {
                case LogicFormulaType.LOGIC_UNIT:
                    return this.IsUnitTrue(node, data);

                case LogicFormulaType.LOGIC_AND:
                    return (this.left == null ? this.GetDefaultValue() : this.left.IsTrue(node, data)) && (this.right == null ? this.GetDefaultValue() : this.right.IsTrue(node, data));

                case LogicFormulaType.LOGIC_OR:
                    if (!((this.left == null ? this.GetDefaultValue() : this.left.IsTrue(node, data)) || (this.right == null ? this.GetDefaultValue() : this.right.IsTrue(node, data))))
                    {
                        return false;
                    }
                    return true;
            }
            return this.GetDefaultValue();
        }

        public LogicFormula Parse(string value)
        {
            List<string> lines = value.ParseStringByNewLine(true, false).Select(m => m.Trim()).ToList();
            lines.RemoveAll(m => string.IsNullOrEmpty(m));
            return Parse(lines.ToArray());
        }

        /// <summary>
        /// Lines are split in this order: first the earliest top-level "or", then a leading
        /// bracketed group, then the first line against the rest. This makes OR bind looser than
        /// the implicit AND between lines. For example, ( A or B ) then C becomes AND(OR(A,B), C),
        /// with the final empty remainder parsed as an EMPTY node.
        /// </summary>
        protected LogicFormula Parse(string[] lines)
        {
            if (lines.Length == 0)
            {
                LogicFormula n = NewLogicFormula();
                n.logic = LogicFormulaType.LOGIC_EMPTY;
                return n;
            }
            // _size is the current bracket depth, and _openBrace and _closeBrace mark the first
            // top-level bracket pair.
            int _size = 0, _openBrace = -1, _closeBrace = -1;
            for (int i = 0; i < lines.Length; i++)
            {
                string t = lines[i];
                if (t == "(")
                {
                    if ((_size == 0) && (_openBrace < 0))
                    {
                        _openBrace = i;
                    }
                    _size++;
                }
                else if (t == ")")
                {
                    _size--;
                    if (_size < 0)
                    {
                        throw new MyUserException("Unmatched '(' and ')'");
                    }
                    if ((_size == 0) && (_closeBrace < 0))
                    {
                        _closeBrace = i;
                    }
                }
                else if ((_size <= 0) && (t.ToLower() == "or"))
                {
                    string[] left = lines.Take(i).ToArray();
                    string[] right = lines.Skip(i + 1).ToArray();

                    LogicFormula f = this.NewLogicFormula();
                    f.logic = LogicFormulaType.LOGIC_OR;

                    f.left = Parse(left);
                    f.right = Parse(right);
                    return f;
                }
            }
            if (_openBrace < 0)
            {
                // A single line without brackets is a leaf, and its text goes to the subclass's
                // ParseUnit.
                if (lines.Length == 1)
                {
                    LogicFormula f = this.NewLogicFormula();
                    f.logic = LogicFormulaType.LOGIC_UNIT;
                    f.ParseUnit(lines[0]);
                    return f;
                }
                string[] left = lines.Take(1).ToArray();
                string[] right = lines.Skip(1).ToArray();

                LogicFormula f1 = this.NewLogicFormula();
                f1.logic = LogicFormulaType.LOGIC_AND;

                f1.left = Parse(left);
                f1.right = Parse(right);

                return f1;
            }
            if (_closeBrace < 0)
            {
                throw new MyUserException("Unmatched '(' and ')'");
            }

            // A pair with nothing between them, such as "(" directly followed by ")", is dropped
            // and the remaining lines are parsed again.
            if ((_openBrace + 1) == _closeBrace)
            {
                var n = lines.ToList();
                n.RemoveAt(_closeBrace);
                n.RemoveAt(_openBrace);
                return Parse(n.ToArray());
            }

            string[] left1, right1;
            // When the group starts the list, its inner lines form the left side and everything
            // after the closing bracket forms the right. Text before a later group falls to the
            // first-line-versus-rest split below and is reached by recursion.
            if (_openBrace == 0)
            {
                left1 = lines.Skip(1).Take(_closeBrace - _openBrace - 1).ToArray();
                right1 = lines.Skip(_closeBrace + 1).ToArray();
                LogicFormula f1 = this.NewLogicFormula();
                f1.logic = LogicFormulaType.LOGIC_AND;
                f1.left = Parse(left1);
                f1.right = Parse(right1);
                return f1;
            }

            left1 = lines.Take(1).ToArray();
            right1 = lines.Skip(1).ToArray();

            LogicFormula f2 = this.NewLogicFormula();
            f2.logic = LogicFormulaType.LOGIC_AND;

            f2.left = Parse(left1);
            f2.right = Parse(right1);

            return f2;
        }

        /// <summary>
        /// Subclasses may override this to change how empty or missing branches count; the base
        /// treats them as true.
        /// </summary>
        protected virtual bool GetDefaultValue()
        {
            return true;
        }

        protected LogicFormula()
        {
        }

        /// <summary>
        /// Both fields are filled on the first call to Utc2LocalTime and never refreshed, so the
        /// local offset stays the one in force at that moment.
        /// </summary>
        protected List<TimeZoneInfo> TZInfoList;
        protected int localTZUtcDiff;

        public DateTime Utc2LocalTime(DateTime t, string TZ, bool bNoDST)
        {
            if (TZInfoList == null)
            {
                this.localTZUtcDiff = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
                this.TZInfoList = TimeZoneInfo.GetSystemTimeZones().ToList();
            }
            int diff;
            // An empty TZ or the case-insensitive "{DYNAMIC}" uses the cached local offset. Any
            // other value is resolved by Utilities.CalcTZUtcDiff against the cached zone list.
            if (string.IsNullOrEmpty(TZ) || TZ.ToUpper() == "{DYNAMIC}")
            {
                diff = this.localTZUtcDiff;
            }
            else
            {
                diff = Utilities.CalcTZUtcDiff(TZ, bNoDST, null, this.TZInfoList, this.localTZUtcDiff);
            }
            // The result is the input shifted by the offset but still marked Utc. For example,
            // with a +120 minute offset, 10:00 becomes 12:00 with DateTimeKind.Utc.
            return DateTime.SpecifyKind(t.AddMinutes(diff), DateTimeKind.Utc);
        }
    }
}
