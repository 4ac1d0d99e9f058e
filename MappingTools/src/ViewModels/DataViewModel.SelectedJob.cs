/*
 * Runs the async selected-job handler whenever the selected job changes, unless suppression is on.
 */
using System.Collections.ObjectModel;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using MappingTools.Core.Models;

namespace MappingTools.ViewModels
{
    /// <summary>
    ///    The view model for the <see cref="DataView"/>.
    /// </summary>
    public partial class DataViewModel : BaseViewModel
    {
        partial void OnSelectedJobChanged(SelectedJob? value)
        {
            // While this flag is set, selection changes skip the handler.
            if (_ignoreSelectedJobChanged)
                return;

            // Invoke returns at the handler's first await, and the rest runs without being awaited
            // here.
            Dispatcher.CurrentDispatcher.Invoke(async () =>
            {
                await HandleSelectedJobChangedAsync();
            });
        }
    }
}
