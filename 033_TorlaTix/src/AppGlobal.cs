/*
 * Declares AppGlobal, an empty public class in the TorlaTix namespace with no members, alongside
 * many namespace imports.
 */
using QuaroVia;
using ValroVan;
using PelreVel;
using DrareVel;
using RalriTor;
using GarroLia;
using DalbeLio;
using ArgentGSO_DATA;
using DaldeMex;
using TorsaTor;
using TellaVo;
using DrasaRex;
using PelvatraOmegaRTInfo;
using PelvatraPrerequisiteXml;
using NorveNex;
using VelsaVan;
using TalbeVo;
using System.Management.Automation.Runspaces;

namespace TorlaTix
{
    public class AppGlobal
    {
    }
}
