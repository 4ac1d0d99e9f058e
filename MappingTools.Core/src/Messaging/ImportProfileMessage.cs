/*
 * A request with no parameters whose recipient replies with a Profile.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ImportProfileMessage : RequestMessage<Profile>
    {
        public ImportProfileMessage() : base()
        {
        }
    }
}
