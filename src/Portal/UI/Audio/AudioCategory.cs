/*
 * Names twelve sound categories; AudioMixer uses each member's integer value as an array index, so
 * member order matters.
 */
namespace Portal.UI.Audio;

public enum AudioCategory
{
    EnvironmentalAmbience,
    Weather,
    BackgroundMusic,
    Combat,
    MagicAndAbilities,
    ExplorationAndMovement,
    InventoryAndEquipment,
    QuestsAndProgression,
    SocialsAndEmotes,
    Communication,
    Interface,
    SystemAndConnection
}
