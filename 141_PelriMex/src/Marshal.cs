/*
 * Converts stored rules to and from the wrapped form that is exchanged with callers, and answers
 * questions about a wrapped rule by unwrapping it first. GetWrap looks a rule up by name in a
 * database context, translates the record into an SDK rule and wraps it. UseDelta and UseLocation
 * call Unwrap and then branch on the concrete rule type. Unwrap copies the wrapper's
 * assemblyPrefix onto the unwrapped rule before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DrareVel;
using TellaVo;
using PeltaZo;
using SynoRa;
using GarraTo;
using PelriMex.SDK_Helper;

namespace PelriMex
{
	[Serializable]
	public class Marshal : MyMarshalByRefObject, OmegaRuleMarshalInterface
	{
		public static string GetProductName()
		{
			// If the executing assembly carries no product attribute, attr is null and reading
			// Product throws.
			AssemblyProductAttribute attr = ((AssemblyProductAttribute)AssemblyProductAttribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),typeof(AssemblyProductAttribute), false));
			return attr.Product;
		}
		public OmegaRuleMarshal GetWrap(string name, bool bCallFromEngine)
		{
			// The rule is translated and wrapped inside the using block, so the database context
			// is still open while that work runs.
			using (SynoRaContext dc = PelvatraOmegaforSNMP_COPIA.GetDbContext(null))
			{
				var rule = dc.GetRuleByName(name);
				// An unknown name raises an exception instead of returning null.
				if (rule == null)
				{
					throw new Exception(String.Format("Rule '{0}' does not exist", name));
				}

				var sdkRule = rule.TranslateDbObject();
				return OmegaRuleConvert.Wrap(sdkRule);
			}
		}
		public void UpdateParameters(ref OmegaRuleMarshal rule)
		{
		}
		public void UpdateWrapExtra(OmegaRuleMarshal rule, string machine)
		{
		}
		public bool UseDelta(OmegaRuleMarshal rule)
		{
			OmegaRuleBase r = Unwrap(rule);

			if (r is OmegaSDKRuleSNMP)
			{
				OmegaSDKRuleSNMP srule = r as OmegaSDKRuleSNMP;

				switch (srule.rule_option)
				{
					case (int)OMEGA_SNMP_RULE_OPTION.COMBINED:
						// A combined rule uses delta when any sub-object has a nonzero
						// calculation. A null or empty sub-object list gives false.
						return srule.omegasdkruleoneobjects != null && srule.omegasdkruleoneobjects.Exists((OmegaSDKRuleOneObject m) => { return m.calculation != 0; });
					case (int)OMEGA_SNMP_RULE_OPTION.SIMPLE:
					// Simple and unrecognised options fall back to the rule's own calculation
					// field.
					default:
						return srule.calculation != 0;
				}
			}

			// Rules that are not SNMP rules never use delta.
			return false;
		}
		public bool UseLocation(OmegaRuleMarshal rule, out List<string> locations)
		{
			OmegaRuleBase r = Unwrap(rule);

			if (r is OmegaSDKRuleGenericVPN)
			{
				OmegaSDKRuleGenericVPN srule = r as OmegaSDKRuleGenericVPN;
				if (!String.IsNullOrEmpty(srule.check_location))
				{
					// Splits the comma list and trims each entry, so "a, b" yields ["a", "b"].
					// Empty entries are kept, so "a,,b" yields three items.
					locations = Array.ConvertAll(srule.check_location.Split(new char[] { ',' }), (p) => { return p.Trim(); }).ToList();
					return true;
				}
			}
			else if (r is OmegaSDKRuleCISCORemoteAccessVPNActivity)
			{
				OmegaSDKRuleCISCORemoteAccessVPNActivity srule = r as OmegaSDKRuleCISCORemoteAccessVPNActivity;
				if (!String.IsNullOrEmpty(srule.check_location))
				{
					locations = Array.ConvertAll(srule.check_location.Split(new char[] { ',' }), (p) => { return p.Trim(); }).ToList();
					return true;
				}
			}
			else if (r is OmegaSDKRuleCISCOVPNTunnelActivity)
			{
				OmegaSDKRuleCISCOVPNTunnelActivity srule = r as OmegaSDKRuleCISCOVPNTunnelActivity;
				if (!String.IsNullOrEmpty(srule.check_location))
				{
					locations = Array.ConvertAll(srule.check_location.Split(new char[] { ',' }), (p) => { return p.Trim(); }).ToList();
					return true;
				}
			}

			// Reached for other rule types, or when check_location is null or empty.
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
		public void HandleResExtra(string machine, string json)
		{
		}
		public OmegaRuleBase ConvertWrap(string type, string json)
		{
			return OmegaRuleConvert.Convertwrap(type, json);
		}
		public OmegaRuleMarshal Wrap(OmegaRuleBase rule)
		{
			return OmegaRuleConvert.Wrap(rule);
		}
		public OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
		{
			OmegaRuleBase r = OmegaRuleConvert.Unwrap(rule);
			r.assemblyPrefix = rule.assemblyPrefix;
			return r;
		}
	}
}
