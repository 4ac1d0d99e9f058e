/*
 * Carries a SelectedJob as Value plus a settable ExecuteRemoveFromlist flag, false unless the
 * constructor passes true.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging;

public class JobSelectedForMenuMessage(SelectedJob value, bool executeRemoveFromlist = false)
    : ValueChangedMessage<SelectedJob>(value)
{
    public bool ExecuteRemoveFromlist { get; set; } = executeRemoveFromlist;
}
