// Stands in for the media-centre host's skin engine and its base skin: resource look-up, the
// navigation bar and the menu model.
using System.Collections.Generic;
using System.IO;
using MediaPortal.Common;
using MediaPortal.Common.Commands;
using MediaPortal.Common.Localization;
using MediaPortal.Common.Messaging;
using MediaPortal.UI.Presentation.Actions;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Workflow;

namespace MediaPortal.UI.SkinEngine.SkinManagement
{
  public static class SkinContext
  {
    public static SkinResources SkinResources { get; internal set; }
  }

  public class SkinResources
  {
    /// <summary>
    /// The Skin folders of the loaded plug-ins, each with a folder per skin.
    /// </summary>
    internal readonly List<string> SkinFolders = new List<string>();

    /// <summary>
    /// The full path of the first file found, in the current skin first, then in the default one.
    /// </summary>
    public string GetResourceFilePath(string resourcePath)
    {
      foreach (string skin in new[] { "MetroSkin", "default" })
        foreach (string folder in SkinFolders)
        {
          string path = Path.Combine(folder, skin, resourcePath.Replace('\\', '/'));
          if (File.Exists(path))
            return Path.GetFullPath(path);
        }
      return null;
    }
  }
}

namespace MediaPortal.UI.SkinEngine.SpecialElements.Controls
{
  /// <summary>
  /// An item for each state on the workflow stack, home first; executing one goes back to it.
  /// </summary>
  public class WorkflowNavigationBar
  {
    public WorkflowNavigationBar()
    {
      IWorkflowManager workflowManager = ServiceRegistration.Get<IWorkflowManager>();
      NavigationItems = new ItemsList();
      int statesAbove = 0;
      for (NavigationContext context = workflowManager.CurrentNavigationContext; context != null; context = context.Predecessor)
      {
        int count = statesAbove++;
        ListItem item = new ListItem("Name", context.WorkflowState.DisplayLabel);
        item.Command = new MethodDelegateCommand(delegate { workflowManager.NavigatePop(count); });
        NavigationItems.Insert(0, item);
      }
    }

    public ItemsList NavigationItems { get; private set; }
  }
}

namespace MediaPortal.UiComponents.SkinBase.Models
{
  public static class MenuModelMessaging
  {
    public const string CHANNEL = "Menu";

    public enum MessageType
    {
      MenuItemsReloaded
    }
  }

  /// <summary>
  /// The menu of the current workflow state: an item for each of its menu actions, rebuilt when
  /// the workflow moves.
  /// </summary>
  public class MenuModel : BaseMessageControlledModel
  {
    private readonly ItemsList _menuItems = new ItemsList();

    public MenuModel()
    {
      _messageQueue.SubscribeToMessageChannel(WorkflowManagerMessaging.CHANNEL);
      _messageQueue.MessageReceived += OnWorkflowMessageReceived;
      FillMenu();
    }

    public ItemsList MenuItems
    {
      get { return _menuItems; }
    }

    private void OnWorkflowMessageReceived(AsynchronousMessageQueue queue, SystemMessage message)
    {
      if (message.ChannelName != WorkflowManagerMessaging.CHANNEL)
        return;
      FillMenu();
      ServiceRegistration.Get<IMessageBroker>().Send(MenuModelMessaging.CHANNEL, new SystemMessage(MenuModelMessaging.MessageType.MenuItemsReloaded));
    }

    private void FillMenu()
    {
      _menuItems.Clear();
      foreach (WorkflowAction action in ServiceRegistration.Get<IWorkflowManager>().CurrentNavigationContext.MenuActions.Values)
      {
        ListItem item = new ListItem("Name", LocalizationHelper.Translate(action.DisplayTitle));
        item.Command = new MethodDelegateCommand(action.Execute);
        _menuItems.Add(item);
      }
      _menuItems.FireChange();
    }
  }
}
