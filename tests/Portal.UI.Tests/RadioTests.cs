/*
 * Tests RadioPlayerService without a playback engine. It validates and trims custom stations and
 * stores stations, favourites, volume and window placement in files that a new instance reads
 * back. It can also follow a server-side catalogue and preference state, sending preference
 * changes back through a delegate.
 */
using Portal.Protocol;
using Portal.UI.Radio;

namespace Portal.UI.Tests;

public class RadioTests
{
    [Fact]
    public void CustomStationsAndFavouritesAreSavedAndLoadedWithoutTheEngine()
    {
        using var radio = new RadioPlayerService();
        Assert.False(radio.IsAvailable);
        // The files live in the process-wide test folder, so stations left by earlier tests are
        // removed first.
        foreach (var old in radio.CustomStations) radio.RemoveCustomStation(old);

        Assert.False(radio.TryAddCustomStation("Bad", "ftp://example.test/live", out var error));
        Assert.Equal("Stream URL must use http or https.", error);
        Assert.False(radio.TryAddCustomStation(" ", "http://example.test/live", out _));
        // The name and URL are trimmed before being stored.
        Assert.True(radio.TryAddCustomStation("  Night FM ", " http://example.test/live ", out _));
        var station = Assert.Single(radio.CustomStations);
        Assert.Equal(("Night FM", "http://example.test/live", "Custom", true), (station.Name, station.StreamUrl, station.Genre, station.IsCustom));
        Assert.Contains(station, radio.AllStations);

        radio.AddFavorite(station);
        Assert.True(radio.IsFavorite(station));
        // Set above the maximum; the reloaded service reports 1.0.
        radio.Volume = 1.7;
        radio.SaveSettings();

        using var reloaded = new RadioPlayerService();
        var loaded = Assert.Single(reloaded.CustomStations);
        Assert.Equal((station.Id, "Night FM"), (loaded.Id, loaded.Name));
        Assert.Equal(1.0, reloaded.Volume);
        Assert.True(reloaded.IsFavorite(loaded));
        Assert.Contains(station.Id, File.ReadAllText(Path.Combine(TestHome.PortalFolder, "radio_favorites.json")));

        // Removal persists without a Save call, as the fresh instance below finds no stations.
        reloaded.RemoveCustomStation(loaded);
        using var emptied = new RadioPlayerService();
        Assert.Empty(emptied.CustomStations);
    }

    [Fact]
    public void SavingSettingsBeforeAnyStationPlaysKeepsTheLastStation()
    {
        Directory.CreateDirectory(TestHome.PortalFolder);
        // Seeds a last station before the service ever starts, as if one had played in an earlier
        // session.
        File.WriteAllText(Path.Combine(TestHome.PortalFolder, "radio_settings.json"), "{\"LastStationId\":\"jazz\"}");

        using (var radio = new RadioPlayerService())
        {
            // Disposing after saving only the placement must not overwrite LastStationId, which no
            // station has replaced.
            radio.SaveWindowPlacement(10, 20, 800, 500, true);
        }

        using var reloaded = new RadioPlayerService();
        Assert.Equal("jazz", reloaded.LastStationId);
        Assert.True(reloaded.GetWindowPlacement().AlwaysOnTop);
    }

    [Fact]
    public void ServerCatalogueAndPreferencesDriveStationsAndFavouritesAreSavedBack()
    {
        var vm = new MainViewModel();
        var saved = new List<RadioPreferencesSetRequestPayload>();
        // Every preference change the service sends to the server is captured here.
        vm.Radio.SavePreferences = saved.Add;
        using var radio = new RadioPlayerService { Server = vm.Radio };

        vm.Radio.ApplyPreferences(new RadioPreferencesPayload(["jazz"], [new RadioStationRecord("mine", "My FM", "http://example.test/mine", null)]));
        // Preferences alone do not count as a catalogue.
        Assert.False(vm.Radio.HasServerCatalogue);
        vm.Radio.ApplyCatalogue(new RadioCataloguePayload("1", [
            new RadioStationRecord("jazz", "Jazz", "http://example.test/jazz", "Jazz"),
            new RadioStationRecord("rock", "Rock", "http://example.test/rock", "Rock")]));

        // Catalogue stations come first in catalogue order, followed by the custom station from
        // the preferences.
        Assert.Equal(new[] { "jazz", "rock", "mine" }, radio.AllStations.Select(s => s.Id));
        Assert.Equal("jazz", Assert.Single(radio.Favorites).Id);
        Assert.True(Assert.Single(radio.CustomStations).IsCustom);

        // Adding a favourite sends exactly one payload carrying both favourites, compared sorted,
        // and the custom station.
        radio.AddFavorite(radio.AllStations[1]);
        var payload = Assert.Single(saved);
        Assert.Equal(new[] { "jazz", "rock" }, payload.FavoriteStationIds.Order());
        Assert.Equal("http://example.test/mine", Assert.Single(payload.CustomStations).StreamUrl);

        // A later preferences payload replaces the favourites and drops the custom station.
        vm.Radio.ApplyPreferences(new RadioPreferencesPayload(["rock"], []));
        Assert.Equal("rock", Assert.Single(radio.Favorites).Id);
        Assert.Empty(radio.CustomStations);
    }
}
