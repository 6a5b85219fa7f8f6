using MediaPortal.Common;
using MediaPortal.Common.Messaging;
using MediaPortal.UI.Presentation.Models;

namespace MyTestPlugin.Models
{
  /// <summary>
  /// Channel shared by the configuration classes, which send on it, and the model, which listens on
  /// it.
  /// </summary>
  public static class MyTestPluginMessaging
  {
    /// <summary>
    /// The channel ID to send and receive messages on.
    /// </summary>
    public const string CHANNEL = "MyTestPluginMessages";

    /// <summary>
    /// These are the message types to be passed on the message queue.
    /// </summary>
    public enum MessageType
    {
      /// <summary>
      /// The enum value is the message type; receivers cast it back with this enum.
      /// </summary>
      ConfigurationChanged,
    }
    /// <summary>
    /// Sends a message on the MyTestPlugin message queue with the specified arguments.
    /// </summary>
    /// <param name="messageType">The type of the message to send.</param>
    public static void SendMyTestPluginMessage(MessageType messageType)
    {
      SystemMessage message = new SystemMessage(messageType);
      // Delivery to the model's queue is asynchronous.
      ServiceRegistration.Get<IMessageBroker>().Send(CHANNEL, message);
    }

  }
}
