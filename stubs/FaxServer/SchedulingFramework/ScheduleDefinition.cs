// Stand-in for the scheduling library: a schedule and its frequencies.
namespace SchedulingFramework
{
    public class ScheduleDefinition
    {
        public enum FrequencyType
        {
            OneTime = 1,
            Daily = 2,
            Weekly = 3,
            Monthly = 4
        }
    }
}
