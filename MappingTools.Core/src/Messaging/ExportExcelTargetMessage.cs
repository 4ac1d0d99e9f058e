/*
 * A request answered with a string that carries the UseXlsx flag passed to the constructor.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class ExportExcelTargetMessage : RequestMessage<string>
    {
        public bool UseXlsx { get; set; } = false;

        public ExportExcelTargetMessage(bool useXlsx)
        {
            UseXlsx = useXlsx;
        }
    }
}
