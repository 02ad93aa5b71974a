// Stand-in for the scheduling library: a schedule and its frequencies.
using System;

namespace SchedulingFramework
{
    public class ScheduleDefinition
    {
        public FrequencyType Frequency { get; set; }

        /// <summary>
        /// The first run; later runs keep its time of day.
        /// </summary>
        public DateTime StartDate { get; set; }

        public enum FrequencyType
        {
            OneTime = 1,
            Daily = 2,
            Weekly = 3,
            Monthly = 4
        }
    }
}
