/*
 * Defines the skin's message channel and a helper that wraps a MessageType in a SystemMessage and
 * sends it through the message broker; receivers cast MessageType back to this enum.
 */
using MediaPortal.Common;
using MediaPortal.Common.Messaging;

namespace MediaPortal.UiComponents.MetroSkin
{
    public static class SkinMessaging
    {
        public const string CHANNEL = "SkinMessages";

        public enum MessageType
        {
            MetroBackgroundChanged
        }

        public static void SendSkinMessage(MessageType messageType)
        {
            SystemMessage message = new SystemMessage(messageType);
            ServiceRegistration.Get<IMessageBroker>().Send(SkinMessaging.CHANNEL, message);
        }
    }
}
