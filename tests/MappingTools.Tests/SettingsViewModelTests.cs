/*
 * Tests the settings and profiles view models against a sandbox that supplies their services. The
 * first test changes choices in the settings view model, reloads Settings.Default from disk and
 * opens a fresh view model to check that the choices come back. The second test deletes the
 * profile that the Profile_Zdr setting points at and checks that the setting moves to the default
 * profile. Both tests first ask the open-database service for its list. Dispose unregisters the
 * test from the shared messenger and disposes the sandbox.
 */
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Core.Options;
using MappingTools.Properties;
using MappingTools.Services;
using MappingTools.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MappingTools.Tests;

public class SettingsViewModelTests : IDisposable
{
    private readonly Sandbox _sandbox = new();

    public void Dispose()
    {
        // The default messenger is static, so the reply handler registered in the second test
        // would otherwise stay registered on it after the test ends.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        _sandbox.Dispose();
    }

    /// <summary>
    /// The settings window's view model, as App.xaml.cs joins it and the window initializes it.
    /// </summary>
    private async Task<SettingsViewModel> OpenAsync()
    {
        var viewModel = new SettingsViewModel(_sandbox.Get<ISettingsService>(),
            new LanguageService(Options.Create(new LocalizationOptions { Languages = "en,de", DefaultCulture = "en" })),
            new ColumnHelperService(_sandbox.Get<IGeometryInfoService>(), _sandbox.Provider.GetRequiredService<ILogger<ColumnHelperService>>()),
            _sandbox.Get<IProfileService>());
        await viewModel.InitializeAsync(this);
        return viewModel;
    }

    [Fact]
    public async Task ChoicesMadeInTheSettingsWindowAreSavedAndReadBackWhenItOpensAgain()
    {
        // At startup the list of open databases creates the program's folder that holds profiles.json.
        await _sandbox.Get<IOpenDatabaseService>().GetAsync();
        var settings = await OpenAsync();

        settings.SelectedDecimalSeparator = settings.DecimalSeparators.Single(c => c.Unit == DecimalSeparatorUnit.Dot);
        settings.SelectedDistance = settings.Distances.Single(c => c.Unit == DistanceUnit.Miles);
        settings.OpenStreetMapOpacity2 = 0.25;
        settings.ColumnsZrm.Zrm_Serial = false;
        // Runs the command the window runs after a column check box changes, before the values are
        // read back.
        settings.ZrmColumnChangedCommand.Execute(null);

        // Read from the saved file, as at the next start.
        Settings.Default.Reload();
        var reopened = await OpenAsync();
        Assert.Equal(DecimalSeparatorUnit.Dot, reopened.SelectedDecimalSeparator.Unit);
        Assert.Equal(DistanceUnit.Miles, reopened.SelectedDistance.Unit);
        Assert.Equal(0.25, reopened.OpenStreetMapOpacity2);
        Assert.False(reopened.ColumnsZrm.Zrm_Serial);
        // Checks that clearing Zrm_Serial left the other column set.
        Assert.True(reopened.ColumnsZrm.Zrm_DateTime);
    }

    [Fact]
    public async Task DeletingTheProfileTheZdrSlotHoldsMovesTheSlotToAnotherProfile()
    {
        await _sandbox.Get<IOpenDatabaseService>().GetAsync();
        var profileService = _sandbox.Get<IProfileService>();
        var settings = _sandbox.Get<ISettingsService>();
        var custom = profileService.Create("Custom");
        // With only the default and the custom profile saved, the default is the only profile left
        // once the custom one is deleted.
        Assert.True(await profileService.SaveAsync([profileService.GetDefault(), custom]));
        settings.SetAndSave("Profile_Zdr", custom.Id);
        // Answers every DeleteProfileMessage with true in place of the user's reply, so
        // DeleteProfile goes ahead.
        WeakReferenceMessenger.Default.Register<DeleteProfileMessage>(this, (_, m) => m.Reply(true));

        // The profiles window's view model, as App.xaml.cs joins it and the window loads it.
        var profiles = new ProfilesViewModel(profileService, settings);
        await profiles.InitializeAsync(this);
        await profiles.InitAsync();
        profiles.SelectedProfile = profiles.Profiles.Single(p => p.Id == custom.Id);
        await profiles.DeleteProfile();

        Assert.Equal([profileService.GetDefault().Id], profiles.Profiles.Select(p => p.Id));
        // Guid.Empty is returned only if the setting is missing, so this fails unless the slot now
        // holds the default profile's id.
        Assert.Equal(profileService.GetDefault().Id, settings.Get("Profile_Zdr", Guid.Empty));
    }
}
