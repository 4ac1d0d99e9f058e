/*
 * Carries a Tuple that pairs a SelectedJob with a bool flag as its value.
 */
using System;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class OpenJobHasChangesMessage : ValueChangedMessage<Tuple<SelectedJob, bool>>
    {
        public OpenJobHasChangesMessage(Tuple<SelectedJob, bool> value) : base(value)
        {
        }
    }
}
