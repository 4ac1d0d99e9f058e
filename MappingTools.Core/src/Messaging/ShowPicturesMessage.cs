/*
 * Carries a Tuple that pairs a Guid with a list of PictureInfo items.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ShowPicturesMessage : ValueChangedMessage<Tuple<Guid, List<PictureInfo>>>
    {
        public ShowPicturesMessage(Tuple<Guid, List<PictureInfo>> value) : base(value)
        {
        }
    }
}
