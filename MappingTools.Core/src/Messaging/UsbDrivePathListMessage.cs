/*
 * A request with no parameters, answered with a list of strings.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class UsbDrivePathListMessage : RequestMessage<List<string>>
    {
        public UsbDrivePathListMessage() : base()
        {
        }
    }
}
