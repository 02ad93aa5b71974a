/*
 * Settings window code-behind, plus the small types it binds to. The window owns a
 * SettingsViewModel, gives the preset box key/display-name pairs, and hands each button click to
 * the view model. TerminalColorRowViewModel holds one colour category's chosen hex string. Setting
 * that string refreshes its bindings and calls the owner's callback, while LoadHex refreshes the
 * bindings only. SettingsPreviewLine wraps a list of terminal segments, and TimestampFormatOption
 * pairs a token with a label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Portal.State;

namespace Portal.UI;

/// <summary>
/// Edits a working copy of the settings through <see cref="SettingsViewModel"/>: Save persists it,
/// Cancel drops it, and Restore defaults loads the factory values into it.
/// </summary>
public partial class SettingsWindow : Window
{
    private readonly SettingsViewModel _viewModel = new();

    public SettingsWindow()
    {
        InitializeComponent();
        // WPF binds properties, not the fields of the value tuples the presets are listed as.
        PresetBox.ItemsSource = _viewModel.Presets
            .Select(preset => new KeyValuePair<string, string>(preset.Key, preset.DisplayName))
            .ToList();
        DataContext = _viewModel;
    }

    private void PresetBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The key check stops a loop. The SetCurrentValue call below can change the selection and
        // raise this event again. That second pass finds the key already equal to SelectedPreset
        // and does nothing.
        if (PresetBox.SelectedValue is string key && key != _viewModel.SelectedPreset)
        {
            _viewModel.ApplyPreset(key);
            // Custom has no colours to apply, so the box shows the preset that the colours match.
            PresetBox.SetCurrentValue(Selector.SelectedValueProperty, _viewModel.SelectedPreset);
        }
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        // The window takes Save's result as its DialogResult and passes it back to whoever opened
        // it.
        DialogResult = _viewModel.Save();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        _viewModel.Cancel();
        Close();
    }

    private void RestoreDefaultsButton_Click(object sender, RoutedEventArgs e)
    {
        _viewModel.RestoreDefaults();
    }
}

public sealed class TerminalColorRowViewModel : System.ComponentModel.INotifyPropertyChanged
{
    private readonly Action _onChanged;
    private string _selectedHex;

    public TerminalColorRowViewModel(TerminalColorCategory category, Action onChanged)
    {
        Key = category.Key;
        Label = category.Label;
        DefaultHex = category.DefaultHex;
        // Each row starts on its category's default colour until LoadHex or the setter replaces
        // it.
        _selectedHex = category.DefaultHex;
        _onChanged = onChanged;
    }

    public string Key { get; }
    public string Label { get; }
    public string DefaultHex { get; }

    public string SelectedHex
    {
        get => _selectedHex;
        set
        {
            // The compare ignores case, so changing "#ff0000" to "#FF0000" sends no notifications
            // and does not call the callback.
            if (string.Equals(_selectedHex, value, StringComparison.OrdinalIgnoreCase)) return;
            _selectedHex = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(SwatchBrush));
            // The owner's callback runs only after both bindings have been told of the change.
            _onChanged();
        }
    }

    public System.Windows.Media.Brush SwatchBrush
    {
        get
        {
            try
            {
                // ConvertFromString throws on text it cannot parse, and the catch below turns that
                // into a white swatch. The getter builds a new frozen brush on every read.
                var brush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(_selectedHex));
                brush.Freeze();
                return brush;
            }
            catch
            {
                var fallback = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                fallback.Freeze();
                return fallback;
            }
        }
    }

    // Sets the hex without invoking the change callback.
    internal void LoadHex(string hex)
    {
        _selectedHex = hex;
        OnPropertyChanged(nameof(SelectedHex));
        OnPropertyChanged(nameof(SwatchBrush));
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
        => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
}

public sealed class SettingsPreviewLine
{
    public SettingsPreviewLine(IReadOnlyList<TerminalSegment> segments)
    {
        Segments = segments;
    }

    public IReadOnlyList<TerminalSegment> Segments { get; }
}

public sealed record TimestampFormatOption(string Token, string Label);
