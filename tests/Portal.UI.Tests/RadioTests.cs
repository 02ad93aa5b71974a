using Portal.UI.Radio;

namespace Portal.UI.Tests;

public class RadioTests
{
    [Fact]
    public void CustomStationsAndFavouritesAreSavedAndLoadedWithoutTheEngine()
    {
        using var radio = new RadioPlayerService();
        Assert.False(radio.IsAvailable);
        foreach (var old in radio.CustomStations) radio.RemoveCustomStation(old);

        Assert.False(radio.TryAddCustomStation("Bad", "ftp://example.test/live", out var error));
        Assert.Equal("Stream URL must use http or https.", error);
        Assert.False(radio.TryAddCustomStation(" ", "http://example.test/live", out _));
        Assert.True(radio.TryAddCustomStation("  Night FM ", " http://example.test/live ", out _));
        var station = Assert.Single(radio.CustomStations);
        Assert.Equal(("Night FM", "http://example.test/live", "Custom", true), (station.Name, station.StreamUrl, station.Genre, station.IsCustom));
        Assert.Contains(station, radio.AllStations);

        radio.AddFavorite(station);
        Assert.True(radio.IsFavorite(station));
        radio.Volume = 1.7;
        radio.SaveSettings();

        using var reloaded = new RadioPlayerService();
        var loaded = Assert.Single(reloaded.CustomStations);
        Assert.Equal((station.Id, "Night FM"), (loaded.Id, loaded.Name));
        Assert.Equal(1.0, reloaded.Volume);
        Assert.Contains(station.Id, File.ReadAllText(Path.Combine(TestHome.PortalFolder, "radio_favorites.json")));

        reloaded.RemoveCustomStation(loaded);
        using var emptied = new RadioPlayerService();
        Assert.Empty(emptied.CustomStations);
    }
}
