/*
 * Holds one saved window layout: a name, the main window's state and bounds, the names of detached
 * windows, and when the layout was saved.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Portal.UI;

public sealed class LayoutProfile
{
    public string Name { get; set; } = string.Empty;
    public string MainWindowState { get; set; } = "Normal";
    public double MainWindowLeft { get; set; }
    public double MainWindowTop { get; set; }
    public double MainWindowWidth { get; set; }
    public double MainWindowHeight { get; set; }
    public List<string> DetachedWindows { get; set; } = new();
    public DateTime SavedAt { get; set; }
}
