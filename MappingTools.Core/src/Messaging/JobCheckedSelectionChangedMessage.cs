/*
 * Wraps a list of SelectedJob as the Value of a CommunityToolkit ValueChangedMessage.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging;

public class JobCheckedSelectionChangedMessage(List<SelectedJob> value) : ValueChangedMessage<List<SelectedJob>>(value);
