/*
 * Carries a non-nullable Guid as the value of a ValueChangedMessage.
 */
using System;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class MeasurementSetDeletedMessage : ValueChangedMessage<Guid>
    {
        public MeasurementSetDeletedMessage(Guid value) : base(value)
        {
        }
    }
}
