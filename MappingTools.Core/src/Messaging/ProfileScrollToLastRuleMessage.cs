/*
 * A signal class with no payload; recipients react to its type alone.
 */
namespace MappingTools.Core.Messaging
{
    public class ProfileScrollToLastRuleMessage
    {
        public ProfileScrollToLastRuleMessage()
        {
        }
    }
}
