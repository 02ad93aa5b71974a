using System;
using System.Collections.ObjectModel;

namespace Portal.State;

/// <summary>One line of the recent-activity feed.</summary>
public sealed record ActivityEntry(string Icon, string Text, DateTime Timestamp);

/// <summary>The social panel's state: the recent-activity feed, newest first.</summary>
public sealed class SocialState
{
    /// <summary>Older entries past this count are dropped.</summary>
    public const int MaxActivities = 50;

    public ObservableCollection<ActivityEntry> Activities { get; } = new();

    public void LogActivity(string icon, string text)
    {
        Activities.Insert(0, new ActivityEntry(icon, text, DateTime.Now));
        while (Activities.Count > MaxActivities)
        {
            Activities.RemoveAt(Activities.Count - 1);
        }
    }
}
