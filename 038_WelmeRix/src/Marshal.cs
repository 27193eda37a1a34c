/*
 * Exposes rule lookup and conversion through a marshal-by-reference object. GetWrap opens a
 * database context, loads the named rule row, translates it into a rule object with
 * TranslateDbObject and wraps it before the context is disposed. Wrap, Unwrap and ConvertWrap
 * delegate to OmegaRuleConvert, and the Use* queries all answer false with null lists.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using TellaVo;
using CyraLix;

namespace WelmeRix
{
	[Serializable]
	public class Marshal : DrareVel.MyMarshalByRefObject, OmegaRuleMarshalInterface
	{
		/// <summary>
		/// Reads AssemblyProductAttribute from the executing assembly; if that attribute is absent,
		/// GetCustomAttribute returns null and reading Product throws NullReferenceException.
		/// </summary>
		public static string GetProductName()
		{
			var attr = (System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false);
			return attr.Product;
		}

		/// <summary>
		/// An unknown name becomes an Exception quoting the name, because GetRuleByName returns
		/// null instead of throwing.
		/// </summary>
		public OmegaRuleMarshal GetWrap(string name, bool bCallFromEngine)
		{
			using (var context = ObleNia.PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(null))
			{
				var rule = context.GetRuleByName(name);
				if (rule == null)
				{
					throw new Exception(string.Format("Rule '{0}' does not exist", name));
				}

				return rule.TranslateDbObject().Wrap();
			}
		}

		public void UpdateParameters(ref OmegaRuleMarshal rule)
		{
		}


		public void UpdateWrapExtra(OmegaRuleMarshal rule, string machine)
		{
		}
		public void HandleResExtra(string machine, string json)
		{
		}

		public bool UseDelta(OmegaRuleMarshal rule)
		{
			return false;
		}

		public bool UseLocation(OmegaRuleMarshal rule, out List<string> locations)
		{
			locations = null;
			return false;
		}

		public bool UseEID(OmegaRuleMarshal rule, out List<string> EIDs)
		{
			EIDs = null;
			return false;
		}

		public bool UseMGroup(OmegaRuleMarshal rule, out List<string> groups)
		{
			groups = null;
			return false;
		}

		public OmegaRuleBase ConvertWrap(string type, string json)
		{
			return OmegaRuleConvert.Convertwrap(type, json);
		}

		public OmegaRuleMarshal Wrap(TellaVo.OmegaRuleBase rule)
		{
			return OmegaRuleConvert.Wrap(rule);
		}

		/// <summary>
		/// After conversion, assemblyPrefix is copied from the marshal object onto the result.
		/// </summary>
		public TellaVo.OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
		{
			var result = OmegaRuleConvert.Unwrap(rule);
			result.assemblyPrefix = rule.assemblyPrefix;
			return result;
		}
	}
}
