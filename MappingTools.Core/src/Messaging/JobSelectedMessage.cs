/*
 * Carries a SelectedJob as Value and a settable HasGeoData flag, false by default.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging;

public class JobSelectedMessage(SelectedJob value, bool hasGeoData = false) : ValueChangedMessage<SelectedJob>(value)
{
    public bool HasGeoData { get; set; } = hasGeoData;
}
