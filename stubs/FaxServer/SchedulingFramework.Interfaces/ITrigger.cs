// Stand-in for the scheduling library: a trigger that works out when a schedule runs next.
using System;

namespace SchedulingFramework.Interfaces
{
    public interface ITrigger
    {
        DateTime? NextRun { get; }

        void CalculateNextRun();
    }
}
