/*
 * A signal message with no data; recipients react to its type alone.
 */
namespace MappingTools.Core.Messaging;

public class CloseExportReportMessage
{
    public CloseExportReportMessage()
    {
    }
}
