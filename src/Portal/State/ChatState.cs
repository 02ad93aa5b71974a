using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Portal.Protocol;

namespace Portal.State;

/// <summary>The channel a line arrived on; TerminalColorConfiguration.LineBrush colours by it.</summary>
public enum ChatChannel
{
    Default,
    Room,
    Party,
    Tell,
    Whisper,
    NpcSpeech,
    System,
    Broadcast,
    Combat,
}

/// <summary>Why a command was sent, so its output can be routed.</summary>
public enum ChatCommandPurpose
{
    UserCommand,
    PartyRosterSync,
}

/// <summary>One line of the terminal's scrollback.</summary>
public sealed class ChatMessage
{
    /// <summary>The raw text, with its ANSI or pipe colour codes.</summary>
    public string Text { get; init; } = string.Empty;
    public ChatChannel Channel { get; init; }
    public bool IsError { get; init; }
    /// <summary>True for the echo of a command the player sent.</summary>
    public bool IsCommandEcho { get; init; }
    public DateTime Timestamp { get; init; } = DateTime.Now;
}

/// <summary>
/// The terminal's scrollback and the commands sent and not yet finished. The event loop calls some
/// members off the UI thread, so every change is made under one lock; TerminalView re-posts
/// collection changes that arrive off its thread.
/// </summary>
public sealed class ChatState : ObservableState
{
    /// <summary>Commands tracked at once; the oldest is forgotten past this.</summary>
    private const int MaxTrackedCommands = 100;

    private readonly object _gate = new();
    private readonly Dictionary<string, SentCommand> _sent = new(StringComparer.Ordinal);
    private readonly Queue<string> _sentOrder = new();
    private int _scrollbackLimit = 200;
    private string _partyRosterText = string.Empty;

    /// <summary>The lines the terminal shows, oldest first.</summary>
    public ObservableCollection<ChatMessage> Messages { get; } = new();

    /// <summary>Lines kept in Messages; the oldest are removed past it.</summary>
    public int ScrollbackLimit
    {
        get => _scrollbackLimit;
        set
        {
            lock (_gate)
            {
                if (Set(ref _scrollbackLimit, Math.Max(1, value)))
                {
                    Trim();
                }
            }
        }
    }

    public bool HasPartyRoster => _partyRosterText.Length > 0;

    /// <summary>The output of the last 'party list' sent as a roster sync.</summary>
    public string PartyRosterText
    {
        get => _partyRosterText;
        private set
        {
            if (Set(ref _partyRosterText, value))
            {
                OnPropertyChanged(nameof(HasPartyRoster));
            }
        }
    }

    /// <summary>
    /// Tracking the same id again keeps its text and echo state and takes the new purpose, so a
    /// 'party list' sent as a user command becomes a roster sync.
    /// </summary>
    public void TrackSent(string correlationId, string commandText, ChatCommandPurpose purpose)
    {
        if (string.IsNullOrEmpty(correlationId))
        {
            return;
        }

        lock (_gate)
        {
            if (_sent.TryGetValue(correlationId, out var existing))
            {
                existing.Purpose = purpose;
                return;
            }

            _sent[correlationId] = new SentCommand(commandText, purpose);
            _sentOrder.Enqueue(correlationId);
            while (_sentOrder.Count > MaxTrackedCommands)
            {
                _sent.Remove(_sentOrder.Dequeue());
            }
        }
    }

    /// <summary>
    /// Echoes the command once, with the given text or the tracked one, unless the echo is
    /// suppressed; a failed status adds an error line.
    /// </summary>
    public void ApplyCommandResponse(string correlationId, string status, string? commandText, bool echoSuppressed)
    {
        lock (_gate)
        {
            _sent.TryGetValue(correlationId ?? string.Empty, out var sent);
            var text = string.IsNullOrEmpty(commandText) ? sent?.Text : commandText;
            if (!echoSuppressed && !string.IsNullOrEmpty(text) && sent?.Echoed != true)
            {
                Append(new ChatMessage { Text = "> " + text, IsCommandEcho = true });
                if (sent is not null)
                {
                    sent.Echoed = true;
                }
            }

            if (IsFailure(status))
            {
                Append(new ChatMessage { Text = $"Command failed: {status}", Channel = ChatChannel.System, IsError = true });
            }
        }
    }

    /// <summary>
    /// Output of a roster sync replaces the party roster text (its lines joined) as well as being
    /// shown.
    /// </summary>
    public void ApplyTextOutput(TextOutputPayload payload)
    {
        lock (_gate)
        {
            if (payload.CorrelationId is { } id
                && _sent.TryGetValue(id, out var sent)
                && sent.Purpose == ChatCommandPurpose.PartyRosterSync)
            {
                PartyRosterText = sent.RosterStarted ? PartyRosterText + "\n" + payload.Text : payload.Text;
                sent.RosterStarted = true;
            }

            Append(new ChatMessage { Text = payload.Text ?? string.Empty, Channel = ParseChannel(payload.Channel) });
        }
    }

    /// <summary>Once the server is ready for the next command, shows the prompt's vitals as a line.</summary>
    public void ApplyCommandPrompt(CommandPromptPayload prompt)
    {
        if (!prompt.CommandReady)
        {
            return;
        }

        lock (_gate)
        {
            Append(new ChatMessage
            {
                Text = $"<{prompt.Hp}/{prompt.MaxHp}hp {prompt.Mana}/{prompt.MaxMana}m {prompt.Stamina}/{prompt.MaxStamina}st>",
                Channel = ChatChannel.System,
            });
        }
    }

    public void ApplyCombatOutput(CombatOutputPayload combat)
    {
        lock (_gate)
        {
            Append(new ChatMessage { Text = combat.Text ?? string.Empty, Channel = ChatChannel.Combat });
        }
    }

    public void AppendLocalNotice(string text, bool isError = false)
    {
        lock (_gate)
        {
            Append(new ChatMessage { Text = text, Channel = ChatChannel.System, IsError = isError });
        }
    }

    private void Append(ChatMessage message)
    {
        Messages.Add(message);
        Trim();
    }

    private void Trim()
    {
        while (Messages.Count > _scrollbackLimit)
        {
            Messages.RemoveAt(0);
        }
    }

    private static bool IsFailure(string? status) =>
        !string.IsNullOrEmpty(status)
        && !string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase);

    private static ChatChannel ParseChannel(string? channel) =>
        Enum.TryParse<ChatChannel>(channel, ignoreCase: true, out var parsed) ? parsed : ChatChannel.Default;

    private sealed class SentCommand
    {
        public SentCommand(string text, ChatCommandPurpose purpose)
        {
            Text = text;
            Purpose = purpose;
        }

        public string Text { get; }
        public ChatCommandPurpose Purpose { get; set; }
        public bool Echoed { get; set; }
        public bool RosterStarted { get; set; }
    }
}
