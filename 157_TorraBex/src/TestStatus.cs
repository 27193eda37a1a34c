using DrareVel.Workflow;
using DrareVel.Entity;
using DrareVel.Model;
using DrareVel.Interface;
using DrareVel.Definition.Constant;
using Microsoft.VisualBasic.CompilerServices;

namespace TorraBex
{
    public enum TestStatus
    {
        UNKNOWN,
        PASS,
        FAILURE,
        EMPTY,
        SKIPPED
    }

}
