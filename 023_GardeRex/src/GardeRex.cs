/*
 * Defines two enums whose nonzero members are distinct powers of two, so several segments can be
 * OR-ed into one value and tested with AND.
 */
using System.Security.Cryptography.X509Certificates;
using DrareVel;

using Newtonsoft.Json;

using GarroLia;
using DorroRen;
using BelraVio;

namespace GardeRex
{
    enum EventSegmentType
    {
        /// <summary>
        /// Zero means no segment is set.
        /// </summary>
        NoEventSegment = 0,

        EventSegmentCategory = 1,
        EventSegmentSource = 2,
        EventSegmentText = 4,
        EventSegmentUser = 8,
        EventSegmentUserData = 16
    };

    enum VMEventSegmentType
    {
        NoEventSegment = 0,
        EventSegmentUserName = 1,
        EventSegmentDatacenter = 2,
        EventSegmentComputeResource = 4,
        EventSegmentHost = 8,
        EventSegmentVM = 16,
        /// <summary>
        /// Text is 32 here but 4 in EventSegmentType, so equal names across the two enums don't
        /// share values.
        /// </summary>
        EventSegmentText = 32
    };
}
