// Stand-in for Telerik UI for WPF: how a grid row edit ended.
namespace Telerik.Windows.Controls.GridView;

public enum GridViewEditAction
{
    Commit,
    Cancel
}
