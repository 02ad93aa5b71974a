/*
 * Gives the mixer its starting volume for each audio category as one fixed table of twelve
 * entries, with values from 0.6 for background music up to 1.0.
 */
using System.Collections.Generic;

namespace Portal.UI.Audio;

/// <summary>
/// The mixer's starting volume for each category, listed in <see cref="AudioCategory"/> order.
/// </summary>
public static class AudioCategoryCatalog
{
    public sealed record Entry(AudioCategory Category, double DefaultVolume);

    /// <summary>
    /// Built once as a static array, so every caller shares the same immutable records and reads
    /// them by position or by matching Category.
    /// </summary>
    public static IReadOnlyList<Entry> All { get; } = new Entry[]
    {
        new(AudioCategory.EnvironmentalAmbience, 0.7),
        new(AudioCategory.Weather, 0.7),
        new(AudioCategory.BackgroundMusic, 0.6),
        new(AudioCategory.Combat, 1.0),
        new(AudioCategory.MagicAndAbilities, 1.0),
        new(AudioCategory.ExplorationAndMovement, 0.8),
        new(AudioCategory.InventoryAndEquipment, 0.8),
        new(AudioCategory.QuestsAndProgression, 1.0),
        new(AudioCategory.SocialsAndEmotes, 0.8),
        new(AudioCategory.Communication, 1.0),
        new(AudioCategory.Interface, 0.8),
        new(AudioCategory.SystemAndConnection, 1.0),
    };
}
