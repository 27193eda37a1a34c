/*
 * Plain data holder pairing a comparison string and a raw event with its body, a running total,
 * and first and last UTC times.
 */
using System;
using ObleDor;

namespace ZenriZo
{
    public class ExcessiveEvent
    {
        public string compare { get; set; }
        public DateTime firstEventUtc { get; set; }
        public DateTime lastEventUtc { get; set; }
        public int total { get; set; }
        public string eventBody { get; set; }
        public RawWinEvent evt { get; set; }

    }
}
