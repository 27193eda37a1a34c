namespace AOFWebApiData
{
    /// <summary>Defines the WorkBook chart types.</summary>
    public enum ChartType
    {
        /// <summary>Bar Chart.</summary>
        BAR_CHART = 0,
        /// <summary>Line Chart.</summary>
        LINE_CHART = 1,
        /// <summary>Area Chart</summary>
        AREA = 2,
        /// <summary>Gauge.</summary>
        GAUGE = 3,
        /// <summary>Switch.</summary>
        SWITCH = 4,
        /// <summary>lastxEvents.</summary>
        LAST_X_EVENTS = 5,
        /// <summary>Clock.</summary>
        CLOCK = 7,
        /// <summary>AlertsCriticality.</summary>
        ALERTS_CRITICALITY = 8,
        /// <summary>TextGuage.</summary>
        TEXT_GUAGE = 15,
        /// <summary>Datatable.</summary>
        DATATABLE = 16,
        /// <summary>SuperConsole.</summary>
        SUPERCONSOLE = 17,
        /// <summary>Event map.</summary>
        EVENT_MAP = 18,
        /// <summary>Pie chart.</summary>
        PIE_CHART = 19,

        TREE_MAP = 20,

        GEO_CHART = 21,

        VIEWMAGIC = 22,

        TOPX = 23

    }

}
