namespace Portal.Protocol;

/// <summary>Payload of "command.request": one line typed by the player.</summary>
public sealed record CommandRequestPayload(string Command);

/// <summary>Payload of "command.response": how the server took the command.</summary>
public sealed record CommandResponsePayload(string Status);

/// <summary>
/// Payload of "text.output": text for the terminal, which may carry ANSI or pipe colour codes, and
/// the chat channel it came on (a ChatChannel name; null for plain output).
/// </summary>
public sealed record TextOutputPayload(string? CorrelationId, string Text, string? Channel = null);

/// <summary>Payload of "command.prompt": the character's state after a command.</summary>
public sealed record CommandPromptPayload(
    bool CommandReady,
    string State,
    bool IsAlive,
    int Hp,
    int MaxHp,
    int Mana,
    int MaxMana,
    int Stamina,
    int MaxStamina,
    bool InCombat);
