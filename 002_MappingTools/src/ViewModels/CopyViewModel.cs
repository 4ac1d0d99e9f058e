namespace MappingTools.ViewModels;

/// <summary>
/// The copy window's view model; the window calls only InitializeAsync.
/// </summary>
public partial class CopyViewModel : BaseViewModel
{
}
