using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.ViewModels;

/// <summary>
/// Base of the view models: a title, a busy flag, and the initialization the views call once
/// their DataContext is set.
/// </summary>
public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private bool _isBusy;

    public virtual Task InitializeAsync(object sender)
    {
        return Task.CompletedTask;
    }
}
