using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Portal.UI;

/// <summary>
/// Idle / away state machine derived from user input and connection state.
/// Does NOT emit any game commands, chat messages, or non-AFK activity.
/// </summary>
///
/// <remarks>
/// <para>
/// This class implements the state machine defined in
/// <see href="docs/IDLE_DETECTION_SPEC.md"/> Part 4. It is a pure state
/// machine: it holds no reference to a session, a command sender, or any
/// transmit path, and it cannot emit a game command even by accident
/// (<c>docs/IDLE_DETECTION_SPEC.md</c> §1, non-goals). Its only outputs are
/// (a) the public <see cref="State"/> value and (b) the
/// <see cref="StateChanged"/> event raised when that value actually changes.
/// </para>
///
/// <para>
/// It distinguishes four conditions: local activity / local idle /
/// server AFK confirmed / disconnected or reconnecting.
/// </para>
///
/// <para>
/// <b>Self-echo</b> (<c>docs/IDLE_DETECTION_SPEC.md</c> §9): the server
/// publishes AFK state back to the client through the same room broadcast
/// the client uses to publish its own state, so a naive detector would read
/// its own outbound AFK announcement back as network evidence. This class
/// does not treat the AFK broadcast as a local AFK event; it accepts the
/// server-confirmed/locally-idle distinction only when it is handed the
/// result of correlation (<c>docs/IDLE_DETECTION_SPEC.md</c> §13), which
/// lives outside this class.
/// </para>
///
/// <para>
/// <b>Hard restrictions</b> (<c>docs/IDLE_DETECTION_SPEC.md</c> §21).
/// This class must not: send any command; generate any text merely to count
/// as activity; respond to any whisper, tell, pending prompt, forced
/// movement, login menu, combat request, or other game prompt; increment
/// any counter from incoming text; or share any state with an automatic login
/// flow. <see cref="InputManager.PreProcessInput"/> is fired for every keyboard and
/// mouse event anywhere in the application, which includes events the game
/// is about to answer with a command; this class only notes that keyboard or
/// mouse input occurred and must never mark it handled or modify it
/// (<c>docs/IDLE_DETECTION_SPEC.md</c> §8).
/// </para>
/// </remarks>
public sealed class IdleMonitor : IDisposable
{
    /// <summary>
    /// Captured at construction, which ties the monitor to the thread that created it.
    /// </summary>
    private readonly Dispatcher _dispatcher;
    /// <summary>
    /// Ticks on the creating thread's dispatcher, so ticks and input handlers never run
    /// concurrently and the state needs no lock.
    /// </summary>
    private readonly DispatcherTimer _idleTimer;

    /// <summary>
    /// Starts as Disconnected, so the tick check does nothing until OnConnected is called.
    /// </summary>
    private IdleState _state = IdleState.Disconnected;
    /// <summary>
    /// Reset on connect and on reconnect; its value before then is never used, because Disconnected
    /// short-circuits the tick.
    /// </summary>
    private DateTime _lastActivity = DateTime.UtcNow;

    /// <summary>
    /// Gets or sets the period without local input after which the
    /// monitor reports <see cref="IdleState.LocallyIdle"/>. The default is
    /// five minutes, per <c>docs/IDLE_DETECTION_SPEC.md</c> §7.
    /// </summary>
    /// <remarks>
    /// This is the local-detection threshold only. It does not establish any
    /// relationship between local idleness and server-confirmed AFK; see
    /// <c>docs/IDLE_DETECTION_SPEC.md</c> §12.
    /// </remarks>
    public TimeSpan IdleThreshold { get; set; } = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Gets the current idle state. To observe changes, subscribe to
    /// <see cref="StateChanged"/> rather than polling this property.
    /// </summary>
    public IdleState State
    {
        // Read on the UI thread; nothing here synchronises access from other threads.
        get => _state;
        private set
        {
            // The equality check keeps StateChanged to real transitions, so repeated input while
            // Active raises nothing.
            if (_state != value)
            {
                _state = value;
                // Raised after the field is set, so a handler that reads State sees the new value.
                StateChanged?.Invoke(this, value);
            }
        }
    }

    /// <summary>
    /// Raised only when <see cref="State"/> actually changes, never merely
    /// because an event arrived while the state was already that value.
    /// </summary>
    /// <remarks>
    /// The short-lived CONFIRMING phase of
    /// <c>docs/IDLE_DETECTION_SPEC.md</c> §7 is not a value of
    /// <see cref="IdleState"/>; confirmation begins when a verified
    /// outbound AFK command is sent, which is outside this class.
    /// </remarks>
    public event EventHandler<IdleState>? StateChanged;

    /// <summary>
    /// Initialises a new instance. The monitor reports
    /// <see cref="IdleState.Disconnected"/> until <see cref="OnConnected"/>
    /// says otherwise.
    /// </summary>
    /// <remarks>
    /// This constructor subscribes to
    /// <see cref="System.Windows.Input.InputManager.PreProcessInput"/>, a
    /// static, application-wide event independent of any single window, and
    /// starts a <see cref="DispatcherTimer"/> on the current thread's
    /// dispatcher. It must therefore be constructed on the WPF UI thread, and
    /// <see cref="Dispose"/> must be called to unsubscribe.
    /// </remarks>
    public IdleMonitor()
    {
        // Kept although the code shown never reads it; the timer is bound to the same dispatcher
        // implicitly.
        _dispatcher = Dispatcher.CurrentDispatcher;

        // A static, process-wide hook; Dispose must remove it, or the monitor stays reachable for
        // the life of the process.
        InputManager.Current.PreProcessInput += OnPreProcessInput;

        // Checking wall-clock elapsed time against the threshold is the
        // only way to detect the absence of any event (the user has simply
        // stopped interacting, generating no event to hook), so a coarse
        // poll is unavoidable. Ten seconds is short relative to a five-minute
        // threshold. Checking wall-clock elapsed time on each tick, rather
        // than counting ticks, means a delayed tick merely postpones
        // detection rather than corrupting a count.
        _idleTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
        // Tick runs on the UI dispatcher, so it shares the thread with OnPreProcessInput.
        _idleTimer.Tick += OnIdleTimerTick;
        // Ticking starts at once, but each tick returns early until a connect moves the state out
        // of Disconnected.
        _idleTimer.Start();
    }

    /// <summary>
    /// Reports that the session is connected and authenticated, beginning
    /// from <see cref="IdleState.Active"/>.
    /// </summary>
    public void OnConnected()
    {
        // The state is set before the clock resets; both run on the UI thread, so no tick can fall
        // between them.
        State = IdleState.Active;
        // Idle time is measured from the moment the session starts.
        _lastActivity = DateTime.UtcNow;
    }

    /// <summary>Reports that the session has ended.</summary>
    public void OnDisconnected() => State = IdleState.Disconnected;

    /// <summary>Reports that the client is attempting to reconnect.</summary>
    public void OnReconnecting() => State = IdleState.Reconnecting;

    /// <summary>
    /// Reports that a reconnect has succeeded, beginning from
    /// <see cref="IdleState.Active"/>.
    /// </summary>
    public void OnReconnected()
    {
        // Mirrors OnConnected: a resumed session counts as fresh activity, so the time spent
        // reconnecting never counts toward idleness.
        State = IdleState.Active;
        // Idle time is measured from the moment the session resumes.
        _lastActivity = DateTime.UtcNow;
    }

    /// <summary>
    /// Reports that the caller has positively identified, through a
    /// correlation outside this class, an AFK state whose origin is the
    /// server rather than the local user.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The caller owns the outbound local AFK command, the sent-command
    /// record, the expected confirmation broadcast, the timeout, and the
    /// comparison of received state (
    /// <c>docs/IDLE_DETECTION_SPEC.md</c> §10–§13). Those are not local
    /// input and so do not arrive through this class; the caller performs
    /// that correlation and calls this method only when it has concluded
    /// that the confirmation corresponds to the outbound AFK command
    /// rather than being a coincidence.
    /// </para>
    /// <para>
    /// A confirmed server AFK event is reported even if this monitor had not
    /// yet reached <see cref="IdleState.LocallyIdle"/>, and a server-confirmed
    /// AFK state is never replaced by the local idle check.
    /// </para>
    /// </remarks>
    public void OnServerAfkConfirmed() => State = IdleState.ServerAfk;

    /// <summary>
    /// Reports that the caller has positively identified a return
    /// to active play, through a correlation outside this class.
    /// </summary>
    public void OnServerAfkCleared()
    {
        // The guard keeps a late clear from overriding LocallyIdle, Disconnected or Reconnecting;
        // only a confirmed AFK is undone here.
        if (State == IdleState.ServerAfk)
        {
            // From here the idle clock goes on from the last input, so a long-idle user can turn
            // LocallyIdle on the next tick.
            State = IdleState.Active;
        }
    }

    /// <summary>
    /// Records keyboard and mouse input as local activity and returns an idle
    /// or AFK state to <see cref="IdleState.Active"/>. The event is never
    /// marked handled or modified.
    /// </summary>
    private void OnPreProcessInput(object sender, PreProcessInputEventArgs e)
    {
        // The staging item is only read; the input is never marked handled or changed, as the
        // class remarks require.
        InputEventArgs input = e.StagingItem.Input;
        // Only keyboard and mouse count as activity; other input kinds pass through without
        // touching the clock.
        if (input is KeyboardEventArgs || input is MouseEventArgs)
        {
            // Recorded in every state, including Disconnected, so input made while offline still
            // counts toward the idle clock.
            _lastActivity = DateTime.UtcNow;
            // Input while Disconnected or Reconnecting does not make the user Active; only a
            // connect or reconnect does that.
            if (State == IdleState.LocallyIdle || State == IdleState.ServerAfk)
            {
                State = IdleState.Active;
            }
        }
    }

    /// <summary>
    /// Reports <see cref="IdleState.LocallyIdle"/> once no input has arrived
    /// for <see cref="IdleThreshold"/>, unless the session is down or the
    /// server has already confirmed AFK.
    /// </summary>
    private void OnIdleTimerTick(object? sender, EventArgs e)
    {
        // A session that is down never turns idle, which keeps a drop from being reported as
        // idleness.
        if (State == IdleState.Disconnected || State == IdleState.Reconnecting)
            return;

        // ServerAfk is excluded so the local check never replaces a confirmed AFK. For example,
        // with a 5-minute threshold and 10-second ticks, idleness shows between 5:00 and about
        // 5:10 after the last input.
        if (DateTime.UtcNow - _lastActivity >= IdleThreshold && State != IdleState.ServerAfk)
        {
            // Setting LocallyIdle again on later ticks raises nothing, because the setter ignores
            // a value it already holds.
            State = IdleState.LocallyIdle;
        }
    }

    /// <summary>
    /// Releases the global-input subscription and the poll timer, and
    /// clears every subscriber of <see cref="StateChanged"/>.
    /// </summary>
    /// <remarks>
    /// Call on the WPF UI thread once the monitor is no longer used; otherwise
    /// the process-wide <see cref="InputManager.PreProcessInput"/> subscription
    /// and the poll timer stay alive for the life of the process.
    /// </remarks>
    public void Dispose()
    {
        // Stop comes first, so no tick can arrive on a monitor that is being torn down.
        _idleTimer.Stop();
        // Must run on the UI thread, because InputManager.Current belongs to the calling thread.
        InputManager.Current.PreProcessInput -= OnPreProcessInput;
        // Dropping subscribers keeps handlers from holding the monitor alive, and keeps them from
        // seeing a late change.
        StateChanged = null;
    }
}

/// <summary>
/// Hides private message text behind a placeholder while enabled.
/// </summary>
public sealed class PrivacyMode : System.IDisposable
{
    /// <summary>
    /// Off by default, so text is shown as received until masking is switched on.
    /// </summary>
    private bool _enabled;

    /// <summary>Gets or sets whether private text is masked.</summary>
    public bool IsEnabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            // Only a real change raises Changed, so setting the same value twice does not redraw
            // the listeners.
            if (_enabled != value)
            {
                _enabled = value;
                Changed?.Invoke(this, value);
            }
        }
    }

    /// <summary>Raised when <see cref="IsEnabled"/> changes.</summary>
    public event System.EventHandler<bool>? Changed;

    /// <summary>
    /// Returns <paramref name="placeholder"/> while enabled and the text is not
    /// empty; otherwise the text itself, or an empty string for null.
    /// </summary>
    public string Mask(string text, string placeholder = "[Private Message]")
    {
        // Empty text stays empty even while masking, so a blank line never turns into a
        // placeholder.
        if (!_enabled || string.IsNullOrEmpty(text))
        {
            // A null comes back as an empty string, so callers can always use the result as text.
            return text ?? string.Empty;
        }
        // The whole text is replaced, so nothing about its length or content shows through.
        return placeholder;
    }

    /// <summary>Clears every subscriber of <see cref="Changed"/>.</summary>
    public void Dispose()
    {
        // Clears the handlers only; IsEnabled keeps its value after Dispose.
        Changed = null;
    }
}
