/*
 * Names the text roles used to color terminal output; Default is the zero value, so an unset color
 * maps to it.
 */
using System.Windows;

namespace Portal.UI;

public enum TerminalColor
{
    Default, RoomTitle, RoomDescription, HostileNpc, FriendlyNpc,
    ItemLoot, ExitDirection, MagicSpell, CombatDamage, ExpReward,
    SystemMessage, PlayerName, Timestamp, Healing, EquipmentInventory,
    Currency, Broadcast, PrivateCommunication, NormalText, PromptInput, Error
}
