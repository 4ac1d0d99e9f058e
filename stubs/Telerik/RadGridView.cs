// Stand-in for Telerik UI for WPF: RadGridView on WPF's DataGrid, with the selection and row-edit
// events in Telerik's shape.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls;

public class RadGridView : DataGrid
{
    private Dictionary<string, object?>? _oldValues;

    /// <summary>
    /// Raised after the selection changed; the arguments' Source is this grid.
    /// </summary>
    public new event EventHandler<SelectionChangeEventArgs>? SelectionChanged;

    /// <summary>
    /// Raised after a row edit was committed into the item or cancelled.
    /// </summary>
    public event EventHandler<GridViewRowEditEndedEventArgs>? RowEditEnded;

    /// <summary>
    /// The selected rows' items, in the order they were selected.
    /// </summary>
    public new IList<object> SelectedItems => base.SelectedItems.Cast<object>().ToList();

    public void ScrollIndexIntoView(int index)
    {
        if (index >= 0 && index < Items.Count)
        {
            ScrollIntoView(Items[index]);
        }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.RemovedItems, e.AddedItems)
        {
            // WPF lets Source be set only on arguments that name their routed event.
            RoutedEvent = SelectionChangedEvent,
            Source = this
        });
    }

    protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
    {
        base.OnBeginningEdit(e);
        // The item's values before the edit, by property name, as Telerik hands them on.
        if (!e.Cancel && _oldValues == null && e.Row.Item is { } item)
        {
            _oldValues = item.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(item));
        }
    }

    protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
    {
        base.OnRowEditEnding(e);
        if (e.Cancel)
        {
            return;
        }

        var args = new GridViewRowEditEndedEventArgs
        {
            EditAction = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel,
            NewData = e.Row.Item,
            OldValues = _oldValues ?? new Dictionary<string, object?>()
        };
        _oldValues = null;
        // The DataGrid writes the row into its item after this event, so the Telerik event follows.
        Dispatcher.InvokeAsync(() => RowEditEnded?.Invoke(this, args), DispatcherPriority.Background);
    }
}

public class GridViewRowEditEndedEventArgs : EventArgs
{
    public GridViewEditAction EditAction { get; init; }
    public object? NewData { get; init; }
    public IDictionary<string, object?> OldValues { get; init; } = new Dictionary<string, object?>();
}

public class SelectionChangeEventArgs : RadRoutedEventArgs
{
    public SelectionChangeEventArgs(IList removedItems, IList addedItems)
    {
        RemovedItems = removedItems;
        AddedItems = addedItems;
    }

    public IList RemovedItems { get; }
    public IList AddedItems { get; }
}
