/*
 * Pairs a colour's hex string with its name for palette choices.
 */
using Portal.State;

namespace Portal.UI;

public sealed record TerminalColorPaletteOption(string Hex, string Name);
