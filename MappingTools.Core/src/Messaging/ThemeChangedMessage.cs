/*
 * Carries no data, so only its type tells it apart.
 */
namespace MappingTools.Core.Messaging;

public class ThemeChangedMessage
{
}
