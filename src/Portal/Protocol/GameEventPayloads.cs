/*
 * Each record here mirrors the JSON body of one server event or one of its nested items.
 * ProtocolSerializer reads them case-insensitively from camelCase property names. Lists and many
 * fields are nullable, so a payload without that property deserialises to null, and readers must
 * treat such a null as "none" themselves. Positional records compare by value, but their list and
 * dictionary properties compare by reference: two snapshots parsed from identical JSON are not
 * Equal whenever they carry a list. Categories such as Kind, Standing and Status stay plain
 * strings, so the enum converter never touches them.
 */
using System.Collections.Generic;
using Portal.State;

namespace Portal.Protocol;

// The payloads of the game events the server sends; GameEventService hands each to its callback
// or sink.

public sealed record RoomEntityRecord(string EntityId, string Name, string Kind, bool IsHostile, int Level);

/// <summary>
/// Entities is null when the server omits the list; an empty room may arrive either way.
/// </summary>
public sealed record RoomEntitiesSnapshotPayload(string RoomId, IReadOnlyList<RoomEntityRecord>? Entities);

/// <summary>
/// Category and CostType are nullable, so a skill without a cost or category carries nulls rather
/// than empty strings.
/// </summary>
public sealed record SkillRecord(
    string SkillId,
    string Name,
    string Description,
    string? Category,
    bool IsPassive,
    string? CostType,
    int CostAmount,
    int CooldownSeconds,
    int RemainingCooldownSeconds,
    bool TargetRequired,
    bool TargetEnemy)
{
    /// <summary>
    /// Derived, not sent: a remaining cooldown of 5 gives true, while 0 or any negative value gives
    /// false.
    /// </summary>
    public bool IsOnCooldown => RemainingCooldownSeconds > 0;
}

public sealed record SkillsSnapshotPayload(IReadOnlyList<SkillRecord>? Skills);

/// <summary>
/// RoomId is nullable, so readers must check Success before relying on it.
/// </summary>
public sealed record MovementOutcomePayload(bool Success, string Direction, string Message, string? RoomId);

/// <summary>
/// Slot is nullable and may be absent for items carried but not tied to a slot.
/// </summary>
public sealed record InventoryItemRecord(string ItemId, string Name, int Quantity, string? Slot);

public sealed record InventorySnapshotPayload(IReadOnlyList<InventoryItemRecord>? Items, int Currency);

public sealed record EquippedItemRecord(string Slot, string ItemId, string Name);

public sealed record EquipmentSnapshotPayload(IReadOnlyList<EquippedItemRecord>? Equipped);

public sealed record MapRoomRecord(string RoomId, string Name, int X, int Y, int Z, IReadOnlyList<string>? Exits);

/// <summary>
/// Offset and Total are plain integers taken from the server; Rooms may be null even when Total is
/// above zero.
/// </summary>
public sealed record MapSnapshotPayload(string? AreaId, int Offset, int Total, IReadOnlyList<MapRoomRecord>? Rooms);

/// <summary>Steps are the directions to walk from one room to the other.</summary>
public sealed record MapRoutePayload(string FromRoomId, string ToRoomId, bool Found, IReadOnlyList<string>? Steps, string? Message);

/// <summary>
/// Message is optional; Code is the field to branch on.
/// </summary>
public sealed record ProtocolErrorPayload(string Code, string? Message);

public sealed record TargetRecord(string TargetId, string Name, int Level, int Hp, int MaxHp);

/// <summary>A null target means none is selected.</summary>
public sealed record TargetUpdatePayload(TargetRecord? Target);

/// <summary>
/// TargetId, TargetName and Error are all nullable, so a reader checks Valid first.
/// </summary>
public sealed record CombatResultPayload(
    bool Valid,
    string? TargetId,
    string? TargetName,
    int TargetHp,
    int TargetMaxHp,
    bool TargetKilled,
    string? Error);

/// <summary>
/// Text is passed on as sent, with no parsing of its content here.
/// </summary>
public sealed record CombatOutputPayload(string Text);

public sealed record WeatherSnapshotPayload(string Condition, string Description);

/// <summary>
/// It has the same shape as WeatherSnapshotPayload, yet record equality includes the runtime type,
/// so the two never compare equal.
/// </summary>
public sealed record WeatherChangedPayload(string Condition, string Description);

/// <summary>Door is null for an open way, else the door's state ("open", "closed", "locked").</summary>
public sealed record RoomExitRecord(string ToRoomId, string? Door);

/// <summary>Exits are keyed by lowercase direction.</summary>
public sealed record LocationContextPayload(
    string RoomId,
    string Name,
    string Description,
    string? AreaId,
    IReadOnlyDictionary<string, RoomExitRecord>? Exits);

/// <summary>
/// Valid decides whether Error or Message is the field to show.
/// </summary>
public sealed record ItemActionResultPayload(bool Valid, string? Error, string? Message);

public sealed record GroundItemRecord(string ItemId, string Name, int Quantity);

public sealed record RoomItemsSnapshotPayload(string RoomId, IReadOnlyList<GroundItemRecord>? Items);

public sealed record TitleRecord(string TitleId, string Name);

/// <summary>
/// The active title comes both as an id and as a name, and either may be null.
/// </summary>
public sealed record TitlesSnapshotPayload(string? ActiveTitleId, string? ActiveTitle, IReadOnlyList<TitleRecord>? Titles);

/// <summary>
/// Only a null payload as a whole is rejected on deserialisation; if the Title property is missing,
/// it is null despite its non-nullable type.
/// </summary>
public sealed record TitleEarnedPayload(TitleRecord Title);

public sealed record TitleSelectedPayload(string? ActiveTitleId, string? ActiveTitle);

/// <summary>
/// Message is optional on both success and failure.
/// </summary>
public sealed record TitleResultPayload(bool Success, string? Message);

public sealed record ReputationRecord(string FactionId, string FactionName, int Value, string Standing);

public sealed record ReputationSnapshotPayload(IReadOnlyList<ReputationRecord>? Factions);

/// <summary>
/// Delta is a separate integer from the record's Value; nothing here ties the two together.
/// </summary>
public sealed record ReputationChangedPayload(ReputationRecord Reputation, int Delta);

/// <summary>
/// PreviousStanding is nullable, so a first standing may arrive without one.
/// </summary>
public sealed record StandingChangedPayload(string FactionId, string? PreviousStanding, string Standing);

/// <summary>
/// InParty and Members are independent fields, and Members may be null.
/// </summary>
public sealed record PartyStatusPayload(bool InParty, string? LeaderName, IReadOnlyList<PartyStatusMember>? Members);

public sealed record PartyRosterPayload(IReadOnlyList<PartyMemberEntry>? Members);

public sealed record PartyInvitationPayload(string InvitationId, string InviterName);

/// <summary>Tags the party line a party chat request produced with that request's id.</summary>
public sealed record PartyChatTagPayload(string? CorrelationId, string? CommandText, bool EchoSuppressed);

public sealed record ShopItemRecord(string ItemId, string Name, int Price);

/// <summary>
/// Items may be null even when ShopId and Name are present.
/// </summary>
public sealed record ShopSnapshotPayload(string ShopId, string Name, IReadOnlyList<ShopItemRecord>? Items);

/// <summary>Balance is the money in the bank, Carried the money on the character.</summary>
public sealed record BankSnapshotPayload(int Balance, int Carried);

/// <summary>Status is "available", "active" or "completed".</summary>
public sealed record QuestRecord(string QuestId, string Name, string Description, string Status);

public sealed record QuestSnapshotPayload(IReadOnlyList<QuestRecord>? Quests);

public sealed record WhoEntryRecord(string Name, int Level, string? Title);

/// <summary>
/// Players may be null rather than empty.
/// </summary>
public sealed record WhoListPayload(IReadOnlyList<WhoEntryRecord>? Players);

/// <summary>The outcome of a shop, bank, door or quest action.</summary>
public sealed record ServiceResultPayload(string Action, bool Success, string? Message);

public sealed record CharacterStatRecord(string StatId, string Name, int Value, int Cap);

/// <summary>
/// Experience is a long, so it can exceed the int range used by the other counters.
/// </summary>
public sealed record CharacterStatsPayload(
    string Name,
    int Level,
    long Experience,
    int UnspentPoints,
    IReadOnlyList<CharacterStatRecord>? Stats);

public sealed record RadioStationRecord(string Id, string Name, string StreamUrl, string? Genre);

/// <summary>
/// CatalogueVersion is an opaque string and is not parsed here.
/// </summary>
public sealed record RadioCataloguePayload(string CatalogueVersion, IReadOnlyList<RadioStationRecord>? Stations);

public sealed record RadioPreferencesPayload(
    IReadOnlyList<string>? FavoriteStationIds,
    IReadOnlyList<RadioStationRecord>? CustomStations);

/// <summary>
/// Preferences is nullable, so read it only after checking Success.
/// </summary>
public sealed record RadioPreferencesSetResultPayload(bool Success, string? ErrorMessage, RadioPreferencesPayload? Preferences);
