/*
 * Carries a single string as the Value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging;

public class LanguageChangedMessage(string value) : ValueChangedMessage<string>(value);
