/*
 * A plain signal class with no base type and no payload.
 */
namespace MappingTools.Core.Messaging
{
    public class DeleteProfileNotPossibleMessage
    {
        public DeleteProfileNotPossibleMessage()
        {
        }
    }
}
