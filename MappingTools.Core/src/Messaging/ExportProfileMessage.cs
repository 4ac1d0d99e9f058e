/*
 * Carries a single Profile as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ExportProfileMessage : ValueChangedMessage<Profile>
    {
        public ExportProfileMessage(Profile value) : base(value)
        {
        }
    }
}
