/*
 * Listens for messages on four channels inside a MediaPortal presentation model that also receives
 * plugin lifecycle calls. The constructor subscribes the inherited message queue to the workflow,
 * system, plugin and "NotificationService" channels and attaches OnMessageReceived, so
 * subscription happens once per instance. Each delivered message first raises an OK dialog naming
 * its channel, then is routed by channel name; shutdown state changes and notification text are
 * written to the log. The lifecycle methods only log their calls.
 */
using MediaPortal.Common;
using MediaPortal.Common.Logging;
using MediaPortal.Common.Messaging;
using MediaPortal.Common.PluginManager;
using MediaPortal.Common.Runtime;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Screens;
using MediaPortal.UI.Presentation.Workflow;
using System.Threading;

namespace MyTestPlugin.Models
{
  public class MyTestPluginMessageModel : BaseMessageControlledModel, IPluginStateTracker
  {
    #region Protected local variables

    protected object _syncObj = new object();
    /// <summary>
    /// Fetched from the service registry at field initialization, before the constructor body runs,
    /// so the constructor can already log.
    /// </summary>
    private ILogger mylogger = ServiceRegistration.Get<ILogger>();
    #endregion

    #region Constructor

    public MyTestPluginMessageModel()
    {
      mylogger.Debug("MyTestPluginMessageModel Constructor");
      SubscribeToMessages();
    }

    #endregion

    #region Messages

    private void SubscribeToMessages()
    {
      _messageQueue.SubscribeToMessageChannel(WorkflowManagerMessaging.CHANNEL);
      _messageQueue.SubscribeToMessageChannel(SystemMessaging.CHANNEL);
      _messageQueue.SubscribeToMessageChannel(MyTestPluginMessaging.CHANNEL);
      _messageQueue.SubscribeToMessageChannel("NotificationService");
      _messageQueue.MessageReceived += OnMessageReceived;
      _messageQueue.ThreadPriority = ThreadPriority.BelowNormal;
    }

    private void OnMessageReceived(AsynchronousMessageQueue queue, SystemMessage message)
    {

      mylogger.Debug("MyTestPluginMessageModel: OnMessageReceived Channel="+message.ChannelName);
      mylogger.Debug("Before the OkDialog");
      IDialogManager dialogManager = ServiceRegistration.Get<IDialogManager>();
      // Shown for every message on all four channels, ahead of the channel checks, so even
      // messages that no branch handles raise a dialog.
      dialogManager.ShowDialog("Message Received", "Channel=" + message.ChannelName , DialogType.OkDialog, true, DialogButtonType.Ok);
      mylogger.Debug("After the OkDialog");

      if (message.ChannelName == WorkflowManagerMessaging.CHANNEL)
      {
      }
      else if (message.ChannelName == SystemMessaging.CHANNEL)
      {
        // Both sides are compared as strings, so this matches when the stored state's text equals
        // the ShuttingDown enum name.
        if (message.MessageData[SystemMessaging.NEW_STATE].ToString() == SystemState.ShuttingDown.ToString())
        {
          mylogger.Debug("MyTestPluginMessageModel :ShuttingDown hurry to save your data");
        }      
      }
      else if (message.ChannelName == MyTestPluginMessaging.CHANNEL)
      {
        mylogger.Debug("MyTestPluginMessageModel :MyTestPluginMessaging received");
      }
      else if (message.ChannelName == "NotificationService")
      {
        mylogger.Debug("MyTestPluginMessageModel :NotificationServiceMessaging received = " + message.MessageData["Notification"].ToString());
      }

    }


    #endregion

    #region IPluginStateTracker Interface


    public void Activated(PluginRuntime pluginRuntime)
    {
      mylogger.Debug("MyTestPluginMessageModel: Activated()");
    }

    public bool RequestEnd()
    {
      mylogger.Debug("MyTestPluginMessageModel:  RequestEnd()");
      // Returns true unconditionally, so this model never holds up an end request.
      return true;
    }

    public void Stop()
    {
      mylogger.Debug("MyTestPluginMessageModel: Stop()");
    }

    public void Continue()
    {
      mylogger.Debug("MyTestPluginMessageModel: Continue() ");
    }

    public void Shutdown()
    {
      mylogger.Debug("MyTestPluginMessageModel: Shutdown()");
    }
    #endregion
  }
}
