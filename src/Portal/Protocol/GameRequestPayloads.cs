using System.Collections.Generic;

namespace Portal.Protocol;

// The payloads of the game requests the client sends (message types in the services).

/// <summary>For requests that carry nothing but their type.</summary>
public sealed record EmptyRequestPayload;

public sealed record MovementRequestPayload(string Direction);

/// <summary>An attack or a target selection.</summary>
public sealed record TargetRequestPayload(string TargetId);

public sealed record CombatSkillRequestPayload(string SkillId, string? TargetId);

public sealed record CombatCommandRequestPayload(string Command);

/// <summary>A pickup, drop, use or examine; each reads the fields it needs.</summary>
public sealed record ItemRequestPayload(string ItemId, int Quantity = 1, string? TargetId = null, bool IsInInventory = true);

/// <summary>An equip names the item, an unequip the slot.</summary>
public sealed record EquipmentRequestPayload(string? ItemId, string? Slot);

public sealed record StatAllocationEntry(string StatId, int Points);

public sealed record CharacterPointsAllocationRequestPayload(IReadOnlyList<StatAllocationEntry> Allocations);

/// <summary>A party request; each reads the fields it needs.</summary>
public sealed record PartyRequestPayload(string? TargetId = null, string? InvitationId = null, bool Accept = false, string? Text = null);

public sealed record QuestRequestPayload(string QuestId);

/// <summary>A shop snapshot, buy or sell; a null shop id means the shop in the room.</summary>
public sealed record ShopRequestPayload(string? ShopId, string? ItemId = null, int Quantity = 0);

public sealed record BankRequestPayload(int Amount);

public sealed record DoorActionRequestPayload(string Direction, string Action);

/// <summary>A page of the map: null area and level mean the character's own.</summary>
public sealed record MapSnapshotRequestPayload(string? AreaId, int? Z, int Offset, int? Limit);

public sealed record MapRouteRequestPayload(string FromRoomId, string ToRoomId);

public sealed record RadioPreferencesSetRequestPayload(
    IReadOnlyList<string> FavoriteStationIds,
    IReadOnlyList<RadioStationRecord> CustomStations);
