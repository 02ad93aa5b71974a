using System;
using System.Threading;

namespace Portal.UI;

/// <summary>
/// Manages the first-run experience and readiness checklist.
/// Thread-safe singleton with persistence via <see cref="PortalSettings"/>.
/// </summary>
public sealed class FirstRunService : IDisposable
{
    private static readonly Lazy<FirstRunService> _instance =
        new(() => new FirstRunService());

    public static FirstRunService Instance => _instance.Value;

    private readonly object _gate = new();
    private bool _isCompleted;
    private bool _isDismissed;
    private FirstRunCategory _categoriesCovered;

    private FirstRunService()
    {
        // State is loaded once from settings; later changes made elsewhere to settings are not
        // reread.
        _isCompleted = PortalSettings.Current.FirstRunCompleted;
        _isDismissed = PortalSettings.Current.FirstRunDismissed;
        _categoriesCovered = (FirstRunCategory)PortalSettings.Current.FirstRunCategoriesCovered;
    }

    /// <summary>
    /// Whether the first-run checklist has been completed (all items checked).
    /// </summary>
    public bool IsCompleted
    {
        get { lock (_gate) { return _isCompleted; } }
        // Setters change memory only and do not persist or raise events.
        set { lock (_gate) { _isCompleted = value; } }
    }

    /// <summary>
    /// Whether the user has explicitly dismissed the first-run experience.
    /// </summary>
    public bool IsDismissed
    {
        get { lock (_gate) { return _isDismissed; } }
        set { lock (_gate) { _isDismissed = value; } }
    }

    /// <summary>
    /// Bitmask of categories the user has covered (dismissed or checked off).
    /// </summary>
    public FirstRunCategory CategoriesCovered
    {
        get { lock (_gate) { return _categoriesCovered; } }
        set { lock (_gate) { _categoriesCovered = value; } }
    }

    /// <summary>
    /// Marks the first-run checklist as completed and persists the state.
    /// </summary>
    public void Complete()
    {
        lock (_gate)
        {
            _isCompleted = true;
            // Completing marks every category covered, keeping the mask consistent with
            // IsCompleted.
            _categoriesCovered = FirstRunCategory.All;
        }

        Persist();
        Completed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Marks the first-run experience as dismissed without completing it.
    /// </summary>
    public void Dismiss()
    {
        lock (_gate)
        {
            _isDismissed = true;
        }

        Persist();
        Dismissed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Marks a checklist category as covered. If all categories are now covered,
    /// the checklist is automatically completed.
    /// </summary>
    public void CoverCategory(FirstRunCategory category)
    {
        lock (_gate)
        {
            _categoriesCovered |= category;

            // Masking with All ignores bits outside the defined categories when deciding
            // completion.
            if ((_categoriesCovered & FirstRunCategory.All) == FirstRunCategory.All)
            {
                _isCompleted = true;
            }
        }

        Persist();
        // Events are raised outside the lock so handlers can reenter the service.
        CategoryCovered?.Invoke(this, category);
    }

    /// <summary>
    /// Resets all first-run state so the experience can be shown again.
    /// </summary>
    public void ResetState()
    {
        lock (_gate)
        {
            _isCompleted = false;
            _isDismissed = false;
            _categoriesCovered = FirstRunCategory.None;
        }

        Persist();
        StateReset?.Invoke(this, EventArgs.Empty);
    }

    private void Persist()
    {
        try
        {
            var settings = PortalSettings.Current;
            // The fields are read under the lock, so a concurrent change cannot be saved half-made.
            lock (_gate)
            {
                settings.FirstRunCompleted = _isCompleted;
                settings.FirstRunDismissed = _isDismissed;
                settings.FirstRunCategoriesCovered = (int)_categoriesCovered;
            }
            // Any exception from settings access or Save is swallowed, so in-memory state can run
            // ahead of what is saved.
            settings.Save();
        }
        catch
        {
            // Best-effort persistence; do not crash on save failure.
        }
    }

    /// <summary>
    /// Categories that the first-run readiness checklist tracks.
    /// </summary>
    [Flags]
    public enum FirstRunCategory
    {
        None = 0,
        DisplayScaling = 1,
        FontSize = 2,
        AudioPreferences = 4,
        ConnectionConfiguration = 8,
        KeyboardControls = 16,
        NotificationPreferences = 32,
        FloatingWindowIntroduction = 64,
        /// <summary>
        /// Each category is a distinct bit; All is 127, and a new category must also be added here.
        /// </summary>
        All = DisplayScaling | FontSize | AudioPreferences | ConnectionConfiguration
              | KeyboardControls | NotificationPreferences | FloatingWindowIntroduction
    }

    public event EventHandler? Completed;
    public event EventHandler? Dismissed;
    public event EventHandler<FirstRunCategory>? CategoryCovered;
    public event EventHandler? StateReset;

    public void Dispose()
    {
        Completed = null;
        Dismissed = null;
        CategoryCovered = null;
        StateReset = null;
    }
}
