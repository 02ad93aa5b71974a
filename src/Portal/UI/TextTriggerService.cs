/*
 * Holds user-defined text triggers and decides which one, if any, fires for a line of terminal
 * text. Each trigger matches either a case-insensitive substring or a regular expression, and has
 * a cooldown that blocks it from firing again too soon. The service keeps triggers in insertion
 * order behind one lock, hands out copies rather than its own collection, and raises added,
 * updated and removed events after leaving the lock. Evaluate takes an enabled, off-cooldown
 * snapshot and returns the first trigger that matches, with the highlight colour when that trigger
 * asks for one.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Portal.UI;

public sealed class TextTrigger
{
    /// <summary>
    /// Get-only and generated at construction, so every instance has its own 32-character hex
    /// identifier.
    /// </summary>
    public string Id { get; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = string.Empty;
    public string Pattern { get; set; } = string.Empty;
    public bool IsRegex { get; set; }
    public bool IsEnabled { get; set; } = true;
    public TriggerAction Actions { get; set; } = TriggerAction.Highlight;
    public Color HighlightColor { get; set; } = Colors.Yellow;
    public TimeSpan Cooldown { get; set; } = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Starting at MinValue lets a new trigger fire at once.
    /// </summary>
    public DateTimeOffset LastFired { get; set; } = DateTimeOffset.MinValue;

    /// <summary>
    /// With a 5-second cooldown, a trigger fired at time T can fire again from T + 5 s; a zero
    /// cooldown allows every match.
    /// </summary>
    public bool CanFire => DateTimeOffset.UtcNow - LastFired >= Cooldown;

    public void MarkFired() => LastFired = DateTimeOffset.UtcNow;
}

public sealed class TextTriggerService : IDisposable
{
    public event EventHandler<TextTrigger>? TriggerAdded;
    public event EventHandler<TextTrigger>? TriggerUpdated;
    public event EventHandler<string>? TriggerRemoved;

    private readonly object _gate = new();
    private readonly ObservableCollection<TextTrigger> _triggers = new();
    private readonly Dictionary<string, List<TextTrigger>> _triggersById = new();

    /// <summary>
    /// Returns a new collection each time, so adding to or removing from it does not change the
    /// service.
    /// </summary>
    public ObservableCollection<TextTrigger> Triggers
    {
        get
        {
            lock (_gate)
            {
                return new ObservableCollection<TextTrigger>(_triggers);
            }
        }
    }

    public int Count { get { lock (_gate) { return _triggers.Count; } } }

    public void Add(TextTrigger trigger)
    {
        if (trigger == null) throw new ArgumentNullException(nameof(trigger));

        lock (_gate)
        {
            _triggers.Add(trigger);
            _triggersById[trigger.Id] = new List<TextTrigger> { trigger };
        }

        // Raised after the lock is released, so handlers do not run while holding _gate.
        TriggerAdded?.Invoke(this, trigger);
    }

    public bool Remove(string id)
    {
        lock (_gate)
        {
            // Only the first trigger with this Id is removed.
            var trigger = _triggers.FirstOrDefault(t => t.Id == id);
            if (trigger == null)
                return false;

            _triggers.Remove(trigger);
            _triggersById.Remove(id);
        }

        TriggerRemoved?.Invoke(this, id);
        return true;
    }

    public bool Update(TextTrigger trigger)
    {
        if (trigger == null) throw new ArgumentNullException(nameof(trigger));

        lock (_gate)
        {
            var existing = _triggers.FirstOrDefault(t => t.Id == trigger.Id);
            if (existing == null)
                return false;

            var index = _triggers.IndexOf(existing);
            _triggers[index] = trigger;
            _triggersById[trigger.Id] = new List<TextTrigger> { trigger };
        }

        TriggerUpdated?.Invoke(this, trigger);
        return true;
    }

    public bool SetEnabled(string id, bool enabled)
    {
        TextTrigger? trigger;
        lock (_gate)
        {
            trigger = _triggers.FirstOrDefault(t => t.Id == id);
            if (trigger == null)
                return false;

            // The stored trigger is changed in place, so anyone holding a reference sees the new
            // enabled state.
            trigger.IsEnabled = enabled;
        }

        TriggerUpdated?.Invoke(this, trigger);
        return true;
    }

    public TextTrigger? Evaluate(string text, out Color? highlightColor)
    {
        highlightColor = null;

        if (string.IsNullOrEmpty(text))
            return null;

        List<TextTrigger> matches;
        lock (_gate)
        {
            // The snapshot is taken under the lock and matching runs outside it, so slow regexes
            // do not block other callers.
            matches = _triggers.Where(t => t.IsEnabled && t.CanFire).ToList();
        }

        foreach (var trigger in matches)
        {
            bool matched;
            try
            {
                if (trigger.IsRegex)
                {
                    // Regex matching is case-sensitive, unlike plain matching, and gives up after
                    // 100 ms.
                    matched = Regex.IsMatch(text, trigger.Pattern, RegexOptions.None, TimeSpan.FromMilliseconds(100));
                }
                else
                {
                    matched = text.IndexOf(trigger.Pattern, StringComparison.OrdinalIgnoreCase) >= 0;
                }
            }
            catch
            {
                // Invalid regex — skip this trigger
                matched = false;
            }

            if (matched)
            {
                // Only the first matching trigger, in insertion order, starts its cooldown; later
                // triggers are not evaluated for this text.
                trigger.MarkFired();

                if (trigger.Actions.HasFlag(TriggerAction.Highlight))
                {
                    highlightColor = trigger.HighlightColor;
                }

                return trigger;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a read-only snapshot, so later changes to the service are not reflected in it.
    /// </summary>
    public IReadOnlyList<TextTrigger> GetEnabledTriggers()
    {
        lock (_gate)
        {
            return _triggers.Where(t => t.IsEnabled).ToList().AsReadOnly();
        }
    }

    /// <summary>
    /// Clearing the events drops all subscribers, so they are no longer called or referenced by the
    /// service.
    /// </summary>
    public void Dispose()
    {
        TriggerAdded = null;
        TriggerUpdated = null;
        TriggerRemoved = null;
    }
}
