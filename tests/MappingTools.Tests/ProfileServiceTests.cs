using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using MappingTools.Properties;

namespace MappingTools.Tests;

public class ProfileServiceTests : IDisposable
{
    private readonly Sandbox _sandbox = new();

    public void Dispose() => _sandbox.Dispose();

    [Fact]
    public async Task SavedProfilesAreReadBackAndColourZrmValuesByTheProfileChosenInSettings()
    {
        // At startup the list of open databases creates the program's folder that holds profiles.json.
        await _sandbox.Get<IOpenDatabaseService>().GetAsync();
        var service = _sandbox.Get<IProfileService>();
        // Before profiles.json is written, values take the standard profile's colours.
        Assert.Equal("#FF7C92FF", service.GetColorForValueZrm(1, 75));
        var custom = service.Create("Custom");
        custom.Rules.Clear();
        custom.Rules.Add(new ProfileRule { Order = 0, LowerValue = 0, UpperValue = 10, IsMin = true, BackgroundColor = "#FF000001" });
        custom.Rules.Add(new ProfileRule { Order = 1, LowerValue = 10, UpperValue = 20, BackgroundColor = "#FF000002" });
        custom.Rules.Add(new ProfileRule { Order = 2, LowerValue = 20, UpperValue = 30, IsMax = true, BackgroundColor = "#FF000003" });
        Assert.True(await service.SaveAsync([service.GetDefault(), custom]));

        var saved = await service.GetAsync();
        Assert.Equal(["Standard", "Custom"], saved.Select(p => p.Name));
        Assert.Equal(custom.Rules.Select(r => (r.LowerValue, r.UpperValue, r.BackgroundColor)),
            saved[1].Rules.Select(r => (r.LowerValue, r.UpperValue, r.BackgroundColor)));

        // Nothing chosen yet: the settings' default is the standard profile.
        Assert.Equal("#FF7C92FF", service.GetColorForValueZrm(1, 75));
        Assert.Equal("#6901FF01", service.GetColorForValueZrm(1, 200000));

        _sandbox.Get<ISettingsService>().SetAndSave("Profile_Zrm_1", custom.Id);
        Assert.Equal("#FF000002", service.GetColorForValueZrm(1, 15));
        Assert.Equal("#FF000003", service.GetColorForValueZrm(1, 75));
        Assert.Equal("#FF7C92FF", service.GetColorForValueZrm(0, 75));
    }

    [Fact]
    public void ATypedRuleStartPastANeighbourIsClampedNextToItAndAValueInNoBandGetsAFallbackStyle()
    {
        var profile = new Profile { Name = "Bands" };
        for (int i = 0; i < 3; i++)
        {
            profile.AddRule(profile);
        }
        profile.Rules[2].LowerValue = 25;
        profile.Rules[1].LowerValue = 10;

        // Bands from 0, 10 and 25: a start typed past a neighbour's stops next to it.
        profile.Rules[2].LowerValue = 5;
        Assert.Equal(11, profile.Rules[2].LowerValue);
        profile.Rules[0].LowerValue = 20;
        Assert.Equal(9, profile.Rules[0].LowerValue);
        Assert.Equal([(9, 10), (10, 11), (11, int.MaxValue)], profile.Rules.Select(r => (r.LowerValue, r.UpperValue)));

        // Below the raised first band: 0 or less takes the first band's style, more the last's.
        Assert.Equal("Bands_9_10", profile.GetStyle(-1));
        Assert.Equal("Bands_11_2147483647", profile.GetStyle(5));
    }

    [Fact]
    public void SettingsAreSavedInTheUsersFolderAndReadBackInTheCallersType()
    {
        var settings = _sandbox.Get<ISettingsService>();

        // Units are stored as their int value and read back as the enum.
        settings.SetAndSave("DistanceUnit", DistanceUnit.Miles);
        Settings.Default.Reload();
        Assert.Equal(DistanceUnit.Miles, settings.Get("DistanceUnit", DistanceUnit.Meter));
        Assert.Equal(3, settings.Get("DistanceUnit", 0));
        Assert.Single(Directory.GetFiles(Sandbox.SettingsHome, "user.config", SearchOption.AllDirectories));

        Assert.Equal(5, settings.Get("NoSuchSetting", 5));
        Assert.Equal(Guid.Empty, settings.Get("Culture", Guid.Empty));
    }
}
