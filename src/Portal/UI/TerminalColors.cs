/*
 * Turns a string of game output into a list of styled segments for WPF display. Parse walks the
 * text once and keeps a current Style value. Plain characters collect in a buffer; each escape or
 * pipe sequence first flushes that buffer as a segment in the style in force, then lets
 * TryReadAnsi or TryReadEvennia change the style. The colour readers reduce every form to a packed
 * 0xRRGGBB uint, and for the |# and SGR 38 forms an exact match against a small palette becomes a
 * TerminalColor category instead. Flush turns packed colours into frozen brushes from a cache
 * shared under a lock, and MapCategory and BrushFromHex expose the category and hex-to-brush
 * conversions on their own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Media;

namespace Portal.UI;

/// <summary>
/// Converts game text that contains color codes into colored terminal segments.
/// </summary>
/// <remarks>
/// Accepts ANSI SGR escapes (8-color, bright, 256-color and 24-bit) and Evennia-style pipe codes
/// (<c>|r</c>, <c>|n</c>, <c>|#HEX</c>, <c>|555</c>, <c>|[r</c> and friends). Recognized palette hexes
/// resolve to their <see cref="TerminalColor"/> category.
/// </remarks>
public static class TerminalColors
{
    /// <summary>
    /// Style every parse starts from and that |n, SGR 0 and an empty SGR reset to: default
    /// category, no explicit colours, and no attributes.
    /// </summary>
    private static readonly Style DefaultStyle = new(TerminalColor.Default, null, null, false, false, false, false, false);

    /// <summary>
    /// Lock object for the brush cache below; Brushes is a plain Dictionary, so every read and
    /// write goes through this gate.
    /// </summary>
    private static readonly object BrushGate = new();
    /// <summary>
    /// Frozen brushes keyed by packed 0xRRGGBB, shared by all callers for the life of the process,
    /// so equal colours reuse one brush.
    /// </summary>
    private static readonly Dictionary<uint, Brush> Brushes = new();

    /// <summary>
    /// Splits the supplied text into styled <see cref="TerminalSegment"/> instances.
    /// </summary>
    /// <param name="text">Text that may contain ANSI escapes and/or pipe color codes.</param>
    /// <returns>Segments ready for WPF rendering.</returns>
    public static IReadOnlyList<TerminalSegment> Parse(string text)
    {
        // A null or empty input gives an empty list rather than a single empty segment.
        var result = new List<TerminalSegment>();
        if (string.IsNullOrEmpty(text))
        {
            return result;
        }

        var buffer = new StringBuilder(text.Length);
        // Style is a record struct, so the readers replace this local through ref rather than
        // mutating a shared instance.
        var style = DefaultStyle;

        for (var index = 0; index < text.Length; index++)
        {
            var character = text[index];

            // ANSI CSI ... m
            if (character == '\x1b')
            {
                // Text before the escape is emitted in the old style, so the style change applies
                // only to what follows.
                Flush(buffer, style, result);
                var consumed = TryReadAnsi(text, index, ref style);
                if (consumed > 0)
                {
                    // Minus one because the loop's own index++ steps over the last consumed
                    // character.
                    index += consumed - 1;
                }

                // When no CSI sequence is recognised, the ESC character itself is still dropped
                // and the characters after it are read as ordinary text.
                continue;
            }

            // Evennia-style pipe codes: |n, |r, |!R, |#HEX, |555 and friends.
            if (character == '|')
            {
                // This flush happens even when the pipe turns out not to be a code, so "a|z"
                // becomes two segments, "a" and "|z", in the same style.
                Flush(buffer, style, result);
                var consumed = TryReadEvennia(text, index, ref style, out var literal);
                if (consumed > 0)
                {
                    if (!string.IsNullOrEmpty(literal))
                    {
                        // Escapes such as || or |/ yield text rather than a style change; it joins
                        // the buffer in the current style.
                        buffer.Append(literal);
                    }

                    index += consumed - 1;
                }
                else
                {
                    // An unrecognised pipe sequence keeps the pipe as visible text, and the
                    // following character is handled by the next loop pass.
                    buffer.Append(character);
                }

                continue;
            }

            buffer.Append(character);
        }

        Flush(buffer, style, result);
        return result;
    }

    /// <summary>
    /// Returns how many characters, counting the pipe, the code used, or 0 when nothing matched so
    /// the caller keeps the pipe as text. Fixed codes are tried first, then |=, xterm digits, the
    /// |[ background forms and finally named colours; that order is why h, u, i and s are
    /// attributes and never colours.
    /// </summary>
    private static int TryReadEvennia(string text, int index, ref Style style, out string? literal)
    {
        literal = null;
        // A pipe in the last position cannot start a code.
        if (index + 1 >= text.Length)
        {
            return 0;
        }

        var code = text[index + 1];

        // Literal escapes.
        if (code == '|')
        {
            literal = "|";
            // Two characters are consumed but only one pipe is emitted.
            return 2;
        }

        switch (code)
        {
            case 'n':
                style = DefaultStyle;
                return 2;
            case 'h':
                style = style with { Bold = true };
                return 2;
            case 'H':
                style = style with { Bold = false };
                return 2;
            case 'u':
                style = style with { Underline = true };
                return 2;
            case 'U':
                style = style with { Underline = false };
                return 2;
            case 'i':
                style = style with { Italic = true };
                return 2;
            case 'I':
                style = style with { Italic = false };
                return 2;
            case 's':
                style = style with { Strikethrough = true };
                return 2;
            case 'S':
                style = style with { Strikethrough = false };
                return 2;
            case '*':
                style = style with { Inverse = true };
                return 2;
            case '^':
                // Blink - no direct WPF analogue; ignored to keep output legible.
                return 2;
            case '/':
                literal = "\n";
                return 2;
            case '-':
                literal = "\t";
                return 2;
            case '>':
                literal = "    ";
                return 2;
            case '_':
                literal = " ";
                return 2;
            case '!':
                {
                    // The |!X form takes the colour letter after the bang and sets the base
                    // palette value as the foreground, leaving Bold unchanged.
                    if (index + 2 < text.Length && TryNamedColor(text[index + 2], out var rgb, out var isBright))
                    {
                        style = style with { Foreground = rgb };
                        return 3;
                    }

                    return 0;
                }
            case '#':
                // TryReadHex accepts only exactly 3 or 6 hex digits; for example "|#f80" consumes
                // 5 characters, while "|#abcd" fails and the pipe stays literal.
                if (TryReadHex(text, index + 2, out var fg, out var fgLength))
                {
                    style = WithForeground(style, fg);
                    return 2 + fgLength;
                }

                return 0;
            case '=':
                // Greyscale shorthand |=a..|=z.
                if (index + 2 < text.Length)
                {
                    var letter = text[index + 2];
                    if (letter is >= 'a' and <= 'z')
                    {
                        style = style with { Foreground = GreyscaleRgb(letter) };
                        return 3;
                    }
                }

                // An |= without a lowercase letter falls through to the remaining checks, none of
                // which accept '=', so it ends as 0.
                break;
        }

        // Xterm 256 form: |000 .. |555 (digits 0-5 each).
        if (TryReadXterm(text, index + 1, out var xtermIndex, out var xtermDigits))
        {
            style = style with { Foreground = XtermRgb(xtermIndex) };
            // The pipe plus three digits, for example "|500" consumes 4 characters and gives
            // 0xFF0000.
            return 1 + xtermDigits;
        }

        // Background forms: |[#HEX, |[=a..z, |[555 and |[r.
        if (code == '[' && index + 2 < text.Length)
        {
            var marker = text[index + 2];
            if (marker == '#')
            {
                if (TryReadHex(text, index + 3, out var backHex, out var backDigits))
                {
                    style = style with { Background = backHex };
                    return 3 + backDigits;
                }

                return 0;
            }
            if (marker == '=' && index + 3 < text.Length)
            {
                var letter = text[index + 3];
                if (letter is >= 'a' and <= 'z')
                {
                    style = style with { Background = GreyscaleRgb(letter) };
                    return 4;
                }
            }

            if (TryReadXterm(text, index + 2, out var bg, out var bgDigits))
            {
                style = style with { Background = XtermRgb(bg) };
                return 2 + bgDigits;
            }

            if (TryNamedColor(marker, out var rgb, out var isBright))
            {
                // Background letters follow the same case rule as foreground: lowercase is
                // brightened, for example |[r gives 0xFF5555, while |[R gives 0xAA0000.
                style = style with { Background = isBright ? Brighten(rgb) : rgb };
                return 3;
            }

            return 0;
        }

        // Lowercase letters are the bright variants and also turn Bold on, for example |r gives
        // 0xFF5555 and Bold; uppercase |R gives 0xAA0000 and clears Bold.
        if (TryNamedColor(code, out var colour, out var bright))
        {
            style = style with
            {
                Foreground = bright ? Brighten(colour) : colour,
                Bold = bright,
            };
            return 2;
        }

        return 0;
    }

    /// <summary>
    /// Only the hex and SGR 38 paths use this helper, so named, xterm and SGR 30-37 colours set
    /// Foreground and leave any existing category in place.
    /// </summary>
    private static Style WithForeground(Style style, uint rgb)
    {
        // Recognized palette hexes map to their TerminalColor category. Unknown hexes keep the
        // raw RGB path for true-color decoration.
        var knownCategory = KnownHexCategory(rgb);
        if (knownCategory != TerminalColor.Default)
        {
            // The category and a raw foreground are kept mutually exclusive, so the segment
            // carries no brush override for a palette hex.
            return style with { Foreground = null, Color = knownCategory };
        }

        return style with { Foreground = rgb, Color = TerminalColor.Default };
    }

    private static bool TryReadHex(string text, int start, out uint rgb, out int length)
    {
        rgb = 0;
        length = 0;
        if (start >= text.Length)
        {
            return false;
        }

        var count = 0;
        // Counts up to six consecutive hex digits; any other count, such as 4 or 5, is rejected
        // below.
        while (start + count < text.Length && count < 6 && IsHex(text[start + count]))
        {
            count++;
        }

        if (count == 3)
        {
            var r = HexValue(text[start]);
            var g = HexValue(text[start + 1]);
            var b = HexValue(text[start + 2]);
            // Each short digit is doubled by multiplying by 17, so "5de" becomes 0x55DDEE.
            rgb = Rgb((uint)(r * 17), (uint)(g * 17), (uint)(b * 17));
            length = 3;
            return true;
        }

        if (count == 6)
        {
            var r = (HexValue(text[start]) * 16 + HexValue(text[start + 1]));
            var g = (HexValue(text[start + 2]) * 16 + HexValue(text[start + 3]));
            var b = (HexValue(text[start + 4]) * 16 + HexValue(text[start + 5]));
            rgb = Rgb((uint)r, (uint)g, (uint)b);
            length = 6;
            return true;
        }

        return false;
    }

    private static bool TryReadXterm(string text, int start, out int index, out int digits)
    {
        index = 0;
        digits = 0;
        // Needs all three digit positions to exist in the text, or the read fails without
        // consuming anything.
        if (start + 2 >= text.Length)
        {
            return false;
        }

        if (text[start] < '0' || text[start] > '5' || text[start + 1] < '0' || text[start + 1] > '5' || text[start + 2] < '0' || text[start + 2] > '5')
        {
            return false;
        }

        // Maps onto the 6x6x6 cube that starts at xterm index 16, for example "123" gives 16 + 36
        // + 12 + 3 = 67.
        index = 16 + ((text[start] - '0') * 36) + ((text[start + 1] - '0') * 6) + (text[start + 2] - '0');
        digits = 3;
        return true;
    }

    private static bool TryNamedColor(char code, out uint rgb, out bool bright)
    {
        switch (char.ToLowerInvariant(code))
        {
            case 'x':
                rgb = 0x000000;
                // The bright flag is true for lowercase letters; the switch lowercases first, so
                // both cases share one base colour.
                bright = char.IsLower(code);
                return true;
            case 'r':
                rgb = 0xAA0000;
                bright = char.IsLower(code);
                return true;
            case 'g':
                rgb = 0x00AA00;
                bright = char.IsLower(code);
                return true;
            case 'y':
                rgb = 0xAA5500;
                bright = char.IsLower(code);
                return true;
            case 'b':
                rgb = 0x0000AA;
                bright = char.IsLower(code);
                return true;
            case 'm':
                rgb = 0xAA00AA;
                bright = char.IsLower(code);
                return true;
            case 'c':
                rgb = 0x00AAAA;
                bright = char.IsLower(code);
                return true;
            case 'w':
                rgb = 0xAAAAAA;
                bright = char.IsLower(code);
                return true;
            default:
                rgb = 0;
                bright = false;
                return false;
        }
    }

    /// <summary>
    /// Each channel becomes 0x55 when it is zero and 0xFF otherwise, which turns the base palette
    /// into the bright one, for example 0xAA5500 becomes 0xFFFF55 and black becomes 0x555555.
    /// </summary>
    private static uint Brighten(uint rgb)
    {
        var red = (rgb >> 16) & 0xFF;
        var green = (rgb >> 8) & 0xFF;
        var blue = rgb & 0xFF;
        red = red == 0 ? 0x55u : 0xFFu;
        green = green == 0 ? 0x55u : 0xFFu;
        blue = blue == 0 ? 0x55u : 0xFFu;
        return Rgb(red, green, blue);
    }

    /// <summary>
    /// Returns the length of a complete CSI sequence from the ESC through its final character, or 0
    /// when the input is not ESC '[' or ends before a final character.
    /// </summary>
    private static int TryReadAnsi(string text, int index, ref Style style)
    {
        if (index + 1 >= text.Length || text[index + 1] != '[')
        {
            return 0;
        }

        var pos = index + 2;
        // Skips the parameter bytes this reader allows: digits, ';', ':', a space and '?'; the
        // first other character is treated as the final byte.
        while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] is ';' or ':' or ' ' or '?'))
        {
            pos++;
        }

        if (pos >= text.Length)
        {
            return 0;
        }

        var final = text[pos];
        // For "\x1b[1;31m" the final 'm' sits six places after the ESC, so 7 characters are
        // consumed and the parameters are "1;31".
        var consumed = pos - index + 1;

        if (final != 'm')
        {
            // Cursor movement / clear-screen / unrecognised controls produce nothing in
            // a text-only transcript. Skipping keeps them out of the visible buffer.
            return consumed;
        }

        var parameters = text.Substring(index + 2, pos - index - 2);
        ApplySgr(parameters, ref style);
        return consumed;
    }

    private static void ApplySgr(string parameters, ref Style style)
    {
        // A bare ESC[m means reset, just like an explicit 0.
        if (string.IsNullOrEmpty(parameters))
        {
            style = DefaultStyle;
            return;
        }

        // Colons become semicolons and empty fields are dropped, so "38:2::255:0:0" reads the same
        // as "38;2;255;0;0".
        var parts = parameters.Replace(':', ';').Split(';', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            style = DefaultStyle;
            return;
        }

        for (var index = 0; index < parts.Length; index++)
        {
            // Parameters that are not integers, such as "?25", are skipped without affecting the
            // rest of the list.
            if (!int.TryParse(parts[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out var code))
            {
                continue;
            }

            switch (code)
            {
                case 0:
                    style = DefaultStyle;
                    break;
                case 1:
                    style = style with { Bold = true };
                    break;
                case 2:
                    // Faint (2) is treated here as bold off rather than as a separate weight.
                    style = style with { Bold = false };
                    break;
                case 3:
                    style = style with { Italic = true };
                    break;
                case 21:
                case 22:
                    style = style with { Bold = false };
                    break;
                case 23:
                    style = style with { Italic = false };
                    break;
                case 24:
                    style = style with { Underline = false };
                    break;
                case 27:
                    style = style with { Inverse = false };
                    break;
                case 29:
                    style = style with { Strikethrough = false };
                    break;
                case 4:
                    style = style with { Underline = true };
                    break;
                case 7:
                    style = style with { Inverse = true };
                    break;
                case 9:
                    style = style with { Strikethrough = true };
                    break;
                case 38:
                case 48:
                    {
                        var foreground = code == 38;
                        // On success the helper advances index past the consumed sub-parameters,
                        // so "5;n" or "2;r;g;b" are not read again as codes.
                        if (TryReadExtendedColor(parts, ref index, out var extended))
                        {
                            // A 38 colour can still resolve to a palette category through
                            // WithForeground, while a 48 colour is always a raw background.
                            style = foreground
                                ? WithForeground(style, extended)
                                : style with { Background = extended };
                        }

                        break;
                    }
                case 39:
                    // Default foreground also drops a category set by a palette hex.
                    style = style with { Foreground = null, Color = TerminalColor.Default };
                    break;
                case >= 30 and <= 37:
                    style = style with { Foreground = Ansi16Rgb((uint)(code - 30), false) };
                    break;
                case >= 90 and <= 97:
                    style = style with { Foreground = Ansi16Rgb((uint)(code - 90), true) };
                    break;
                case 49:
                    style = style with { Background = null };
                    break;
                case >= 40 and <= 47:
                    style = style with { Background = Ansi16Rgb((uint)(code - 40), false) };
                    break;
                case >= 100 and <= 107:
                    style = style with { Background = Ansi16Rgb((uint)(code - 100), true) };
                    break;
            }
        }
    }

    private static bool TryReadExtendedColor(string[] parts, ref int index, out uint rgb)
    {
        rgb = 0;
        // Needs at least the mode value after 38 or 48; with nothing more the parameter is
        // ignored.
        if (index + 1 >= parts.Length)
        {
            return false;
        }

        // The 256-colour form; a palette number outside 0-255 comes back from XtermRgb as 0, which
        // is black.
        if (parts[index + 1] == "5" && index + 2 < parts.Length && int.TryParse(parts[index + 2], out var palette))
        {
            rgb = XtermRgb(palette);
            index += 2;
            return true;
        }

        if (parts[index + 1] == "2" && index + 4 < parts.Length &&
            int.TryParse(parts[index + 2], out var r) &&
            int.TryParse(parts[index + 3], out var g) &&
            int.TryParse(parts[index + 4], out var b))
        {
            // The true-colour form, with each channel clamped to 0-255, so 300 becomes 255 and -5
            // becomes 0.
            rgb = Rgb(ClampByte(r), ClampByte(g), ClampByte(b));
            index += 4;
            return true;
        }

        return false;
    }

    private static uint Ansi16Rgb(uint index, bool bright)
    {
        var normal = new uint[] { 0x000000, 0xAA0000, 0x00AA00, 0xAA5500, 0x0000AA, 0xAA00AA, 0x00AAAA, 0xAAAAAA };
        var brighter = new uint[] { 0x555555, 0xFF5555, 0x55FF55, 0xFFFF55, 0x5555FF, 0xFF55FF, 0x55FFFF, 0xFFFFFF };
        var table = bright ? brighter : normal;
        // The index is clamped to 0-7, so an out-of-range value takes the last entry and never
        // throws.
        return table[Math.Clamp((int)index, 0, table.Length - 1)];
    }

    private static uint XtermRgb(int index)
    {
        if (index is < 0 or > 255)
        {
            return 0;
        }

        if (index < 16)
        {
            // Indexes 0-15 reuse the ANSI tables, with 8-15 as the bright row.
            return Ansi16Rgb((uint)(index % 8), index >= 8);
        }

        if (index < 232)
        {
            // Splits the cube offset into base-6 digits, for example 196 gives offset 180, then
            // red 5, green 0, blue 0, which is 0xFF0000.
            var cube = index - 16;
            var red = cube / 36;
            var green = (cube % 36) / 6;
            var blue = cube % 6;
            return Rgb(CubeChannel(red), CubeChannel(green), CubeChannel(blue));
        }

        // The gray ramp runs from 8 at index 232 to 238 at index 255 in steps of 10.
        var gray = (byte)(8 + (index - 232) * 10);
        return Rgb(gray, gray, gray);
    }

    private static uint GreyscaleRgb(char letter)
    {
        // Letter 'a' gives cube black (0x000000), 'z' gives cube white (0xFFFFFF), and 'b' to 'y'
        // land on the 24 grays 232-255, because 'b' is 98 and 134 + 98 = 232.
        return letter switch
        {
            'a' => XtermRgb(16),
            'z' => XtermRgb(231),
            _ => XtermRgb(134 + letter),
        };
    }

    private static uint CubeChannel(int value)
    {
        // Channel levels are 0 and then 95, 135, 175, 215, 255 for 1 to 5.
        return value == 0 ? 0u : (uint)(55 + value * 40);
    }

    private static uint ClampByte(int value)
    {
        return (uint)Math.Clamp(value, 0, 255);
    }

    /// <summary>
    /// Only exact RGB matches map to a category; any other value keeps the Default category and
    /// stays a raw colour.
    /// </summary>
    private static TerminalColor KnownHexCategory(uint rgb) => rgb switch
    {
        0x50D9EA => TerminalColor.RoomTitle,
        0xC5CDD6 => TerminalColor.RoomDescription,
        0xEF7777 => TerminalColor.HostileNpc,
        0x78D58C => TerminalColor.FriendlyNpc,
        0xE8C76D => TerminalColor.ItemLoot,
        0xF2B84B => TerminalColor.ExitDirection,
        0xB49CF4 => TerminalColor.MagicSpell,
        0xF7A0A0 => TerminalColor.CombatDamage,
        0xF3D27A => TerminalColor.ExpReward,
        0x8E9AAA => TerminalColor.SystemMessage,
        0xDCE4ED => TerminalColor.NormalText,
        _ => TerminalColor.Default
    };

    private static bool IsHex(char c) =>
        c is >= '0' and <= '9' or >= 'a' and <= 'f' or >= 'A' and <= 'F';

    /// <summary>
    /// The caller must check IsHex first, because any other character falls into the uppercase
    /// branch.
    /// </summary>
    private static int HexValue(char c) =>
        c switch
        {
            >= '0' and <= '9' => c - '0',
            >= 'a' and <= 'f' => c - 'a' + 10,
            _ => c - 'A' + 10
        };

    /// <summary>
    /// Callers pass channels of 0-255; larger values would spill into the neighbouring channel.
    /// </summary>
    private static uint Rgb(uint r, uint g, uint b) => (r << 16) | (g << 8) | b;

    private static Brush BrushFor(uint rgb)
    {
        // The brush is built outside the lock, so two threads can both create one for the same
        // colour; the last write wins, and either brush is a valid frozen result.
        lock (BrushGate)
        {
            if (Brushes.TryGetValue(rgb, out var cached))
            {
                return cached;
            }
        }

        var brush = new SolidColorBrush(Color.FromRgb((byte)((rgb >> 16) & 0xFF), (byte)((rgb >> 8) & 0xFF), (byte)(rgb & 0xFF)));
        // Freezing makes the brush immutable and usable from threads other than the one that
        // created it, which the shared cache relies on.
        brush.Freeze();

        lock (BrushGate)
        {
            Brushes[rgb] = brush;
        }

        return brush;
    }

    /// <summary>
    /// Normalises a category name by dropping spaces, hyphens, dots and underscores and
    /// lowercasing, so "Room_Title" and "room-title" both give RoomTitle; unknown names and blank
    /// input give Default.
    /// </summary>
    public static TerminalColor MapCategory(string category)
    {
        if (string.IsNullOrWhiteSpace(category))
        {
            return TerminalColor.Default;
        }

        var compact = new StringBuilder(category.Length);
        foreach (var ch in category)
        {
            if (ch is ' ' or '-' or '.' or '_')
            {
                continue;
            }

            compact.Append(char.ToLowerInvariant(ch));
        }

        var key = compact.ToString();
        return key switch
        {
            "roomtitle" => TerminalColor.RoomTitle,
            "roomdescription" => TerminalColor.RoomDescription,
            "exit" or "exitdirection" or "exits" => TerminalColor.ExitDirection,
            "hostilenpc" or "npchostile" or "hostile" => TerminalColor.HostileNpc,
            "friendlynpc" or "npcfriendly" or "friendly" => TerminalColor.FriendlyNpc,
            "inventory" or "item" or "loot" or "itemloot" => TerminalColor.ItemLoot,
            "equipment" or "equipmentinventory" => TerminalColor.EquipmentInventory,
            "gold" or "currency" or "rewardcurrency" => TerminalColor.Currency,
            "combatdamage" or "combat" or "damage" => TerminalColor.CombatDamage,
            "combathit" or "combatkill" or "combatspell" => TerminalColor.CombatDamage,
            "miss" or "combatmiss" => TerminalColor.NormalText,
            "healing" or "recovery" => TerminalColor.Healing,
            "spell" or "magic" or "magicspell" => TerminalColor.MagicSpell,
            "expreward" or "quest" or "experience" or "rewardquest" or "rewardxp" or "reward" => TerminalColor.ExpReward,
            "systemmessage" or "system" => TerminalColor.SystemMessage,
            "systemwarning" or "error" or "warning" or "systemerror" => TerminalColor.Error,
            "broadcast" or "shout" or "chatpublic" or "announcement" or "public" => TerminalColor.Broadcast,
            "chatparty" or "tell" or "party" or "whisper" or "chatprivate" or "chatwhisper" or "chattell" or "privatecommunication" => TerminalColor.PrivateCommunication,
            "commandprompt" or "promptinput" or "prompt" => TerminalColor.PromptInput,
            "normaltext" or "normal" => TerminalColor.NormalText,
            "playername" or "player" => TerminalColor.PlayerName,
            "death" or "lifecycledeath" => TerminalColor.CombatDamage,
            "respawn" or "lifecyclerespawn" => TerminalColor.MagicSpell,
            "weather" or "environment" or "environmentweather" => TerminalColor.RoomDescription,
            _ => TerminalColor.Default,
        };
    }

    /// <summary>
    /// Accepts "#rrggbb", "rrggbb" or the three-digit short form with optional surrounding
    /// whitespace, and returns a cached frozen brush, or null for anything else.
    /// </summary>
    public static Brush? BrushFromHex(string hex)
    {
        if (string.IsNullOrWhiteSpace(hex))
        {
            return null;
        }

        var value = hex.Trim();
        if (value.StartsWith('#'))
        {
            value = value[1..];
        }

        if (value.Length == 3)
        {
            // Each short digit is doubled, for example "f80" becomes "ff8800".
            value = $"{value[0]}{value[0]}{value[1]}{value[1]}{value[2]}{value[2]}";
        }

        if (value.Length != 6)
        {
            return null;
        }

        for (var i = 0; i < value.Length; i++)
        {
            if (!IsHex(value[i]))
            {
                return null;
            }
        }

        var r = (HexValue(value[0]) * 16) + HexValue(value[1]);
        var g = (HexValue(value[2]) * 16) + HexValue(value[3]);
        var b = (HexValue(value[4]) * 16) + HexValue(value[5]);
        return BrushFor((uint)((r << 16) | (g << 8) | b));
    }

    /// <summary>
    /// Immutable snapshot of the current formatting; Color is a category, while Foreground and
    /// Background are packed 0xRRGGBB values where null means none is set.
    /// </summary>
    private readonly record struct Style(
        TerminalColor Color,
        uint? Foreground,
        uint? Background,
        bool Bold,
        bool Italic,
        bool Underline,
        bool Strikethrough,
        bool Inverse);

    /// <summary>
    /// Emits the buffered text as one segment in the given style and clears the buffer; an empty
    /// buffer adds nothing, so back-to-back codes produce no empty segments.
    /// </summary>
    private static void Flush(StringBuilder buffer, Style style, List<TerminalSegment> result)
    {
        if (buffer.Length == 0)
        {
            return;
        }

        var foreground = style.Foreground;
        var background = style.Background;
        // Inverse swaps only the explicit colours, so a foreground with no background becomes a
        // background with no brush override, and the category is not swapped.
        if (style.Inverse)
        {
            (foreground, background) = (background, foreground);
        }

        result.Add(new TerminalSegment
        {
            Text = buffer.ToString(),
            Color = style.Color,
            BrushOverride = foreground is null ? null : BrushFor(foreground.Value),
            Background = background is null ? null : BrushFor(background.Value),
            Bold = style.Bold,
            Italic = style.Italic,
            Underline = style.Underline,
            Strikethrough = style.Strikethrough,
        });

        // Clearing here lets Parse keep one buffer for the whole input.
        buffer.Clear();
    }
}
