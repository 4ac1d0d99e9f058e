/*
 * Holds the list of profiles and an editable copy of whichever one is selected. Picking a profile
 * clones it into EditProfile, and edits stay on that clone until SaveProfile copies its name and
 * rules back into the matching entry of Profiles and writes the whole list through the profile
 * service. Create, default, import and delete commands change Profiles, select the last entry and
 * send messenger notifications so views can scroll and refresh. Confirmations are request messages
 * whose commands continue only on a true reply. Commands that dereference EditProfile rely on a
 * non-null profile having been selected first.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Properties;

namespace MappingTools.ViewModels;

public partial class ProfilesViewModel : BaseViewModel
{
    private readonly IProfileService _profileService;
    private readonly ISettingsService _settingsService;

    [ObservableProperty]
    private ObservableCollection<Profile> _profiles;
    [ObservableProperty]
    private Profile? _selectedProfile;
    
    /// <summary>
    /// Detached copy of SelectedProfile; changes here do not reach Profiles until SaveProfile
    /// copies them over by matching Id.
    /// </summary>
    [ObservableProperty]
    private Profile? _editProfile;
    
    [ObservableProperty]
    private ProfileRule? _selectedRule;

    public ProfilesViewModel(IProfileService profileService, ISettingsService settingsService)
    {
        _profileService = profileService;
        _settingsService = settingsService;

        Profiles = [];
    }

    [RelayCommand]
    public void CreateProfile()
    {
        // The discard prompt is only shown when the pending edit has a valid name (non-blank, at
        // most 100 characters); an edit with an invalid name is dropped without asking.
        if (EditProfile is { HasChanges: true } &&
            !string.IsNullOrWhiteSpace(EditProfile.Name) && EditProfile.Name.Length <= 100)
        {
            var result = WeakReferenceMessenger.Default.Send(new DiscardProfileChangesMessage());
            // No registered handler counts as a refusal, so nothing is created unless a view
            // explicitly answers true.
            if (!result.HasReceivedResponse || result.Response == false)
            {
                return;
            }
        }
        
        // Profiles is not persisted here; the new entry is written on the next SaveProfile or
        // DeleteProfile, which both pass the whole list.
        var profile = _profileService.Create(Text.Profile_NewProfile);
        Profiles.Add(profile);
        // Assigning SelectedProfile runs OnSelectedProfileChanged, which replaces EditProfile with
        // a clone of the new entry.
        SelectedProfile = Profiles.Last();
        WeakReferenceMessenger.Default.Send(new ProfileScrollToLastMessage());
        WeakReferenceMessenger.Default.Send(new ProfileChangedMessage());
    }

    [RelayCommand]
    public void AddDefaultProfile()
    {
        var profile = _profileService.GetDefault();
        var existingProfile = Profiles.FirstOrDefault(c => c.Id == profile.Id);
        // Keeps Ids distinct in Profiles, since save, delete and import all locate profiles by the
        // first matching Id.
        if (existingProfile is not null)
        {
            profile.Id = Guid.NewGuid();
        }
        
        Profiles.Add(profile);
        SelectedProfile = Profiles.Last();
        WeakReferenceMessenger.Default.Send(new ProfileScrollToLastMessage());
        WeakReferenceMessenger.Default.Send(new ProfileChangedMessage());
    }

    [RelayCommand]
    public async Task SaveProfile()
    {
        if (EditProfile is null)
        {
            return;
        }

        // Same limit as the discard checks: a name of only spaces or of 101 characters is rejected
        // and nothing is saved.
        if (string.IsNullOrWhiteSpace(EditProfile.Name) || EditProfile.Name.Length > 100)
        {
            WeakReferenceMessenger.Default.Send(new ProfileInvalidNameMessage());
            return;
        }

        // If the edited profile's Id is no longer in Profiles, the method ends without saving or
        // notifying.
        var originalProfile = Profiles.FirstOrDefault(p => p.Id == EditProfile.Id);
        if (originalProfile is not null)
        {
            originalProfile.Name = EditProfile.Name;
            originalProfile.LastUpdate = DateTimeOffset.UtcNow;
            // Rules are replaced wholesale, and SetParent points each copied rule at the stored
            // profile instead of the clone.
            originalProfile.Rules.Clear();
            foreach (var rule in EditProfile.Rules)
            {
                originalProfile.Rules.Add(rule);
                rule.SetParent(originalProfile);
            }

            await _profileService.SaveAsync(Profiles.ToList());
            // A fresh clone detaches EditProfile again, because its previous rules now belong to
            // originalProfile; HasChanges is reset afterwards so the new clone starts clean.
            EditProfile = originalProfile.Clone();
            EditProfile.HasChanges = false;
            
            WeakReferenceMessenger.Default.Send(new ProfileChangedMessage());
        }
    }

    [RelayCommand]
    public async Task DeleteProfile()
    {
        await Task.Delay(1); // Forces component re-render
        
        // Refusing to delete the last profile guarantees another entry for nextProfile below when
        // Ids are distinct.
        if (Profiles.Count == 1)
        {
            WeakReferenceMessenger.Default.Send(new DeleteProfileNotPossibleMessage());
            return;
        }
        
        var result = WeakReferenceMessenger.Default.Send(new DeleteProfileMessage());
        // Only an explicit true reply proceeds; a missing reply or false cancels.
        if (result is not { HasReceivedResponse: true, Response: true })
        {
            return;
        }
            
        var profile = Profiles.FirstOrDefault(p => p.Id == EditProfile!.Id);
        if (profile is not null)
        {
            // The replacement is the first other profile in list order, not the neighbour of the
            // deleted one.
            var nextProfile = Profiles.FirstOrDefault(p => p.Id != EditProfile!.Id);
            
            // Set next profiles if this profile was selected
            if (_settingsService.Get("Profile_Zrm_0", Guid.Empty) == profile.Id)
            {
                // Each of these settings keys that still holds the deleted Id is repointed and
                // saved; Guid.Empty as the default means an unset key never matches.
                _settingsService.SetAndSave("Profile_Zrm_0", nextProfile!.Id);
            }
            if (_settingsService.Get("Profile_Zrm_1", Guid.Empty) == profile.Id)
            {
                _settingsService.SetAndSave("Profile_Zrm_1", nextProfile!.Id);
            }
            if (_settingsService.Get("Profile_Zrm_2", Guid.Empty) == profile.Id)
            {
                _settingsService.SetAndSave("Profile_Zrm_2", nextProfile!.Id);
            }
            if (_settingsService.Get("Profile_Zrs_0", Guid.Empty) == profile.Id)
            {
                _settingsService.SetAndSave("Profile_Zrs_0", nextProfile!.Id);
            }
            if (_settingsService.Get("Profile_Zrs_1", Guid.Empty) == profile.Id)
            {
                _settingsService.SetAndSave("Profile_Zrs_1", nextProfile!.Id);
            }
            if (_settingsService.Get("Profile_Zrs_2", Guid.Empty) == profile.Id)
            {
                _settingsService.SetAndSave("Profile_Zrs_2", nextProfile!.Id);
            }
            if (_settingsService.Get("Profile_Zdr", Guid.Empty) == profile.Id)
            {
                _settingsService.SetAndSave("Profile_Zdr", nextProfile!.Id);
            }
            
            // Removing before saving keeps the deleted profile out of the persisted list; the last
            // remaining entry then becomes the selection.
            Profiles.Remove(profile);
            await _profileService.SaveAsync(Profiles.ToList());
            SelectedProfile = Profiles.Last();
            WeakReferenceMessenger.Default.Send(new ProfileScrollToLastMessage());
            WeakReferenceMessenger.Default.Send(new ProfileChangedMessage());
        }
    }

    [RelayCommand]
    public void ExportProfile()
    {
        // Check if any changes have been made to the profile; discard if so
        if (EditProfile is { HasChanges: true } &&
            !string.IsNullOrWhiteSpace(EditProfile.Name) && EditProfile.Name.Length <= 100)
        {
            // Same validity-gated discard prompt as CreateProfile; declining stops the export.
            var result = WeakReferenceMessenger.Default.Send(new DiscardProfileChangesMessage());
            if (!result.HasReceivedResponse || result.Response == false)
            {
                return;
            }
        }
        
        // Export the profile
        WeakReferenceMessenger.Default.Send(new ExportProfileMessage(EditProfile!));
    }

    [RelayCommand]
    public async Task ImportProfile()
    {
        await Task.Delay(1); // Forces component re-render
        
        // Check if any changes have been made to the profile; discard if so
        if (EditProfile is { HasChanges: true } &&
            !string.IsNullOrWhiteSpace(EditProfile.Name) && EditProfile.Name.Length <= 100)
        {
            var result = WeakReferenceMessenger.Default.Send(new DiscardProfileChangesMessage());
            if (!result.HasReceivedResponse || result.Response == false)
            {
                return;
            }
        }
            
        // Prepare request message
        var profileToImportResponse = WeakReferenceMessenger.Default.Send(new ImportProfileMessage());
        // A missing reply or a null profile is treated as a cancelled import.
        if (!profileToImportResponse.HasReceivedResponse || profileToImportResponse.Response == null)
        {
            return;
        }
        
        // Prepare the new profile for import by changing its Id if it exists
        var existingProfile = Profiles.FirstOrDefault(p => p.Id == profileToImportResponse.Response.Id);
        if (existingProfile is not null)
        {
            // An imported profile whose Id collides with an existing one gets a new Guid, keeping
            // lookups by Id unambiguous.
            profileToImportResponse.Response.Id = Guid.NewGuid();
        }
        
        // Import the profile
        Profiles.Add(profileToImportResponse.Response);
        SelectedProfile = Profiles.Last();
        WeakReferenceMessenger.Default.Send(new ProfileScrollToLastMessage());
        WeakReferenceMessenger.Default.Send(new ProfileChangedMessage());
    }
    
    [RelayCommand]
    public void RemoveRule(int order)
    {
        // Acts on the clone only, so the removal is kept or lost together with the other unsaved
        // edits.
        EditProfile!.Remove(order);
    }
    
    [RelayCommand]
    public void AddRule()
    {
        // The edited profile is passed as the new rule's parent, so the rule is attached to the
        // clone rather than the stored profile.
        EditProfile!.AddRule(EditProfile);
        WeakReferenceMessenger.Default.Send(new ProfileScrollToLastRuleMessage());
    }

    [RelayCommand]
    public void ShowColorPicker()
    {
        // Both a profile and a rule must be selected; the rule's current color is sent so the
        // picker can open with it.
        if (SelectedProfile is null || SelectedRule is null)
        {
            return;
        }
        WeakReferenceMessenger.Default.Send(new ShowColorPickerMessage(SelectedRule.BackgroundColor));
    }

    public async Task LoadProfilesAsync()
    {
        // Clearing the selection first leaves no edit copy tied to the collection being replaced.
        SelectedProfile = null;
        EditProfile = null;
        
        var profiles = await _profileService.GetAsync();
        // A new collection instance replaces the old one, so bindings see a property change
        // instead of item events.
        Profiles = new ObservableCollection<Profile>(profiles);
    }

    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);
        await Task.Delay(1);
        
        // Register color change message
        if (!WeakReferenceMessenger.Default.IsRegistered<SetColorMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<SetColorMessage>(this, (_, message) =>
            {
                // A color arriving while no rule is selected is ignored.
                if (SelectedRule is not null)
                {
                    SelectedRule.BackgroundColor = message.Value;
                }
            });
        }
    }

    public async Task InitAsync()
    {
        await LoadProfilesAsync();
    }

    partial void OnSelectedProfileChanged(Profile? value)
    {
        // Clearing the selection keeps the previous EditProfile instead of nulling it.
        if (value is null)
        {
            return;
        }

        EditProfile = value.Clone();
    }
}
