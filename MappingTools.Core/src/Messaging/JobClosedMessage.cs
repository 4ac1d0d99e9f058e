/*
 * Carries one SelectedJob as the Value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging;

public class JobClosedMessage(SelectedJob value) : ValueChangedMessage<SelectedJob>(value);
