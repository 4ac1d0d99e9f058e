/*
 * Carries a single ProfileRule as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ProfileScrollToSelectedRuleMessage : ValueChangedMessage<ProfileRule>
    {
        public ProfileScrollToSelectedRuleMessage(ProfileRule value) : base(value)
        {
        }
    }
}
