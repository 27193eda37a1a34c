namespace ATMCommon
{
    public enum EngineType
    {
        /// <summary>
        /// Can do everything including transaction
        /// </summary>
        PRIMARY_GENERATOR,
        /// <summary>
        /// Read only make up with each other and primary generator to cut transaction overload
        /// </summary>
        SECONDARY_GENERATOR,
        /// <summary>
        /// Should only have one instance, can save anything even no task found, can dispatch
        /// </summary>
        OFFLOAD_GENERATOR
    };

    public enum TaskStatus
    {
        END,            // 0
        RUNNING,        // 1
        PAUSED,         // 2
        ERROR,          // 3
        SKIPPED,        // 4
        WAIT,           // 5
        CANCELLED,      // 6
        SAVING,         // 7
        PENDING,        // 8
        EMTPY           // 9
    }
}
