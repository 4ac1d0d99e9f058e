/*
 * Carries a non-nullable Guid as the value of a ValueChangedMessage.
 */
using System;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class MeasurementSetImageChangedMessage : ValueChangedMessage<Guid>
    {
        public MeasurementSetImageChangedMessage(Guid value) : base(value)
        {
        }
    }
}
