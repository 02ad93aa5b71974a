// Stand-in for the scheduling library: a trigger of one frequency from a start date.
using System;
using SchedulingFramework.Interfaces;

namespace SchedulingFramework.Triggers
{
    public class Trigger : ITrigger
    {
        private readonly ScheduleDefinition.FrequencyType frequency;
        private readonly DateTime startDate;

        public Trigger(ScheduleDefinition.FrequencyType frequency, DateTime startDate)
        {
            this.frequency = frequency;
            this.startDate = startDate;
        }

        public DateTime? NextRun { get; private set; }

        /// <summary>
        /// The first run after now (UTC, as the start date is): the start date itself, or the
        /// start date moved on by whole days, weeks or months. A single run that is past has none.
        /// </summary>
        public void CalculateNextRun()
        {
            DateTime now = DateTime.UtcNow;
            DateTime next = startDate;
            if (frequency == ScheduleDefinition.FrequencyType.OneTime)
            {
                NextRun = next > now ? next : (DateTime?)null;
                return;
            }

            for (int i = 1; next <= now; i++)
            {
                switch (frequency)
                {
                    case ScheduleDefinition.FrequencyType.Daily: next = startDate.AddDays(i); break;
                    case ScheduleDefinition.FrequencyType.Weekly: next = startDate.AddDays(7 * i); break;
                    default: next = startDate.AddMonths(i); break;
                }
            }

            NextRun = next;
        }
    }
}
