using System.Reflection;

namespace MappingTools.ViewModels;

/// <summary>
/// The About window's text: the program's name and version.
/// </summary>
public partial class AboutViewModel : BaseViewModel
{
    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);

        var version = Assembly.GetExecutingAssembly().GetName().Version;
        Title = version != null ? $"MappingTools {version.Major}.{version.Minor}.{version.Build}.{version.Revision}" : "MappingTools";
    }
}
