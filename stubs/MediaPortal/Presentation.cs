// Stands in for the media-centre host's presentation layer: models, workflow, screens, dialogs,
// list items and key bindings. Nothing is rendered; what a screen would show is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using MediaPortal.Common;
using MediaPortal.Common.Commands;
using MediaPortal.Common.Localization;
using MediaPortal.Common.Logging;
using MediaPortal.Common.Messaging;
using MediaPortal.UI.Presentation.Actions;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Screens;
using MediaPortal.UI.Presentation.Workflow;
using MediaPortal.UI.SkinEngine.SkinManagement;

namespace MediaPortal.UI.Presentation.DataObjects
{
  public class ListItem
  {
    public ListItem() { }

    public ListItem(string name, string value)
    {
      SetLabel(name, value);
    }

    public IDictionary<string, string> Labels { get; } = new Dictionary<string, string>();

    public ICommand Command { get; set; }

    public void SetLabel(string name, string value)
    {
      Labels[name] = value;
    }

    public string Label(string name, string defaultValue)
    {
      string value;
      return Labels.TryGetValue(name, out value) ? value : defaultValue;
    }

    public void Execute()
    {
      Command.Execute();
    }
  }

  public class ItemsList : List<ListItem>
  {
    /// <summary>
    /// Tells the screens that the list changed; nothing is rendered, so there is no one to tell.
    /// </summary>
    public void FireChange() { }
  }
}

namespace MediaPortal.UI.Presentation.Models
{
  public interface IWorkflowModel
  {
    Guid ModelId { get; }
    bool CanEnterState(NavigationContext oldContext, NavigationContext newContext);
    void EnterModelContext(NavigationContext oldContext, NavigationContext newContext);
    void ExitModelContext(NavigationContext oldContext, NavigationContext newContext);
    void ChangeModelContext(NavigationContext oldContext, NavigationContext newContext, bool push);
    void Deactivate(NavigationContext oldContext, NavigationContext newContext);
    void Reactivate(NavigationContext oldContext, NavigationContext newContext);
    void UpdateMenuActions(NavigationContext context, IDictionary<Guid, WorkflowAction> actions);
    ScreenUpdateMode UpdateScreen(NavigationContext context, ref string screen);
  }

  public class BaseMessageControlledModel
  {
    protected AsynchronousMessageQueue _messageQueue;

    public BaseMessageControlledModel()
    {
      _messageQueue = new AsynchronousMessageQueue(this, new string[0]);
      _messageQueue.Start();
    }
  }
}

namespace MediaPortal.UI.Presentation.Actions
{
  /// <summary>
  /// A menu entry of a workflow state: it leads to its target state.
  /// </summary>
  public class WorkflowAction
  {
    public WorkflowAction(Guid actionId, string displayTitle, Guid sourceStateId, Guid targetStateId)
    {
      ActionId = actionId;
      DisplayTitle = displayTitle;
      SourceStateId = sourceStateId;
      TargetStateId = targetStateId;
    }

    public Guid ActionId { get; private set; }
    public string DisplayTitle { get; private set; }
    public Guid SourceStateId { get; private set; }
    public Guid TargetStateId { get; private set; }

    public void Execute()
    {
      ServiceRegistration.Get<IWorkflowManager>().NavigatePush(TargetStateId);
    }
  }
}

namespace MediaPortal.UI.Presentation.Workflow
{
  public enum WorkflowType
  {
    Workflow
  }

  public class WorkflowState
  {
    /// <summary>
    /// isTemporary, inheritMenu and isTransient are dropped here, while MediaPortal's WorkflowState
    /// keeps them as its IsTemporary, InheritMenu and IsTransient properties.
    /// </summary>
    public WorkflowState(Guid stateId, string name, string displayLabel, bool isTemporary, string mainScreen,
        bool inheritMenu, bool isTransient, Guid? workflowModelId, WorkflowType workflowType)
    {
      StateId = stateId;
      Name = name;
      DisplayLabel = displayLabel;
      MainScreen = mainScreen;
      WorkflowModelId = workflowModelId;
      WorkflowType = workflowType;
    }

    public Guid StateId { get; private set; }
    public string Name { get; private set; }
    public string DisplayLabel { get; private set; }
    public string MainScreen { get; private set; }
    public Guid? WorkflowModelId { get; private set; }
    public WorkflowType WorkflowType { get; private set; }
  }

  public class NavigationContext
  {
    public NavigationContext(WorkflowState workflowState, NavigationContext predecessor)
    {
      WorkflowState = workflowState;
      Predecessor = predecessor;
    }

    public WorkflowState WorkflowState { get; private set; }
    public NavigationContext Predecessor { get; private set; }
    public IDictionary<Guid, WorkflowAction> MenuActions { get; } = new Dictionary<Guid, WorkflowAction>();

    public Guid? WorkflowModelId
    {
      get { return WorkflowState.WorkflowModelId; }
    }
  }

  public static class WorkflowManagerMessaging
  {
    public const string CHANNEL = "WorkflowManager";

    public enum MessageType
    {
      StatePushed,
      StatesPopped
    }
  }

  public interface IWorkflowManager
  {
    NavigationContext CurrentNavigationContext { get; }
    void NavigatePush(Guid stateId);
    void NavigatePushTransient(WorkflowState state, object navigationParameters);
    void NavigatePop(int count);
  }

  /// <summary>
  /// A stack of navigation contexts over the home state. Each move calls the models' IWorkflowModel
  /// methods, shows the main screen of the new state and tells the workflow manager's channel.
  /// </summary>
  public class WorkflowManager : IWorkflowManager
  {
    public static readonly Guid HOME_STATE_ID = new Guid("5b8e7a6c-21f4-4c0d-9a3e-6f1d2c8b4e70");
    public static readonly Guid CONFIGURATION_STATE_ID = new Guid("c2a9f3d1-7e64-4b58-8d0f-3a5e1b9c6d42");

    public readonly Dictionary<Guid, WorkflowState> States = new Dictionary<Guid, WorkflowState>();
    public readonly List<WorkflowAction> MenuActions = new List<WorkflowAction>();
    private readonly Func<Guid, object> _getModel;

    public WorkflowManager(Func<Guid, object> getModel)
    {
      _getModel = getModel;
      States[HOME_STATE_ID] = new WorkflowState(HOME_STATE_ID, "Home", "Home", false, null, false, false, null, WorkflowType.Workflow);
      States[CONFIGURATION_STATE_ID] = new WorkflowState(CONFIGURATION_STATE_ID, "Settings", "Settings", false, null, false, false, null, WorkflowType.Workflow);
      MenuActions.Add(new WorkflowAction(Guid.NewGuid(), "Settings", HOME_STATE_ID, CONFIGURATION_STATE_ID));
    }

    public NavigationContext CurrentNavigationContext { get; private set; }

    public void NavigatePush(Guid stateId)
    {
      NavigatePushTransient(States[stateId], null);
    }

    public void NavigatePushTransient(WorkflowState state, object navigationParameters)
    {
      NavigationContext oldContext = CurrentNavigationContext;
      NavigationContext newContext = new NavigationContext(state, oldContext);
      IWorkflowModel oldModel = ModelOf(oldContext);
      IWorkflowModel newModel = ModelOf(newContext);
      if (newModel != null && !newModel.CanEnterState(oldContext, newContext))
        return;
      if (oldModel != null && oldModel == newModel)
        oldModel.ChangeModelContext(oldContext, newContext, true);
      else
      {
        if (oldModel != null)
          oldModel.Deactivate(oldContext, newContext);
        if (newModel != null)
          newModel.EnterModelContext(oldContext, newContext);
      }
      CurrentNavigationContext = newContext;
      UpdateCurrentState(WorkflowManagerMessaging.MessageType.StatePushed);
    }

    public void NavigatePop(int count)
    {
      NavigationContext oldContext = CurrentNavigationContext;
      NavigationContext newContext = oldContext;
      for (int i = 0; i < count && newContext.Predecessor != null; i++)
        newContext = newContext.Predecessor;
      if (newContext == oldContext)
        return;
      IWorkflowModel oldModel = ModelOf(oldContext);
      IWorkflowModel newModel = ModelOf(newContext);
      HashSet<IWorkflowModel> exited = new HashSet<IWorkflowModel>();
      for (NavigationContext context = oldContext; context != newContext; context = context.Predecessor)
      {
        IWorkflowModel model = ModelOf(context);
        if (model != null && model != newModel && exited.Add(model))
          model.ExitModelContext(oldContext, newContext);
      }
      if (newModel != null && newModel == oldModel)
        newModel.ChangeModelContext(oldContext, newContext, false);
      else if (newModel != null)
        newModel.Reactivate(oldContext, newContext);
      CurrentNavigationContext = newContext;
      UpdateCurrentState(WorkflowManagerMessaging.MessageType.StatesPopped);
    }

    private IWorkflowModel ModelOf(NavigationContext context)
    {
      return context == null || context.WorkflowModelId == null ? null : _getModel(context.WorkflowModelId.Value) as IWorkflowModel;
    }

    private void UpdateCurrentState(WorkflowManagerMessaging.MessageType messageType)
    {
      NavigationContext context = CurrentNavigationContext;
      context.MenuActions.Clear();
      foreach (WorkflowAction action in MenuActions.Where(action => action.SourceStateId == context.WorkflowState.StateId))
        context.MenuActions[action.ActionId] = action;
      string screen = context.WorkflowState.MainScreen;
      IWorkflowModel model = ModelOf(context);
      if (model != null)
      {
        model.UpdateMenuActions(context, context.MenuActions);
        // The returned ScreenUpdateMode is ignored here, and the screen is always shown below. In
        // MediaPortal, a model that returns ManualWorkflowModel shows its screen itself, and the
        // workflow manager leaves it alone.
        model.UpdateScreen(context, ref screen);
      }
      Console.WriteLine("State: " + LocalizationHelper.Translate(context.WorkflowState.DisplayLabel));
      ServiceRegistration.Get<IScreenManager>().ShowScreen(screen);
      ServiceRegistration.Get<IMessageBroker>().Send(WorkflowManagerMessaging.CHANNEL, new SystemMessage(messageType));
    }
  }
}

namespace MediaPortal.UI.Presentation.Screens
{
  public enum ScreenUpdateMode
  {
    AutoWorkflowManager
  }

  public enum DialogType
  {
    OkDialog
  }

  public enum DialogButtonType
  {
    Ok
  }

  public enum DialogResult
  {
    Ok,
    Cancel,
    Yes,
    No
  }

  public interface IScreenManager
  {
    void ShowScreen(string screenName);
    void ShowDialog(string dialogName);
    void CloseTopmostDialog();
  }

  public interface IDialogManager
  {
    Guid ShowDialog(string headerText, string text, DialogType type, bool showCancelButton, DialogButtonType focusedButton);
  }

  /// <summary>
  /// Shows a screen from the skin when its file is there, and keeps one stack for the screen
  /// dialogs and the host's own dialogs. Closing a dialog sends its handle and result on CHANNEL.
  /// </summary>
  public class ScreenManager : IScreenManager, IDialogManager
  {
    public const string CHANNEL = "DialogManager";
    public const string DIALOG_HANDLE = "DialogHandle";
    public const string DIALOG_RESULT = "DialogResult";

    private readonly Stack<KeyValuePair<Guid, string>> _dialogs = new Stack<KeyValuePair<Guid, string>>();

    public string CurrentScreen { get; private set; }

    public IEnumerable<string> Dialogs
    {
      get { lock (_dialogs) return _dialogs.Select(dialog => dialog.Value).ToList(); }
    }

    /// <summary>
    /// A null name is a state of the host's own, which shows no screen of the skin's.
    /// </summary>
    public void ShowScreen(string screenName)
    {
      if (screenName != null && !SkinHas(screenName))
        return;
      CurrentScreen = screenName;
      if (screenName != null)
        Console.WriteLine("Screen: " + screenName);
    }

    public void ShowDialog(string dialogName)
    {
      if (SkinHas(dialogName))
        Push(dialogName);
    }

    /// <summary>
    /// type, showCancelButton and focusedButton are ignored here, so the dialog is only pushed as
    /// its translated header and text, and a typed "dialog" line can close it with any
    /// DialogResult. MediaPortal's dialog manager shows the buttons of the given dialog type.
    /// </summary>
    public Guid ShowDialog(string headerText, string text, DialogType type, bool showCancelButton, DialogButtonType focusedButton)
    {
      return Push(LocalizationHelper.Translate(headerText) + ": " + LocalizationHelper.Translate(text));
    }

    public void CloseTopmostDialog()
    {
      CloseDialog(DialogResult.Cancel);
    }

    public void CloseDialog(DialogResult result)
    {
      KeyValuePair<Guid, string> dialog;
      lock (_dialogs)
      {
        if (_dialogs.Count == 0)
          throw new InvalidOperationException("no dialog is open");
        dialog = _dialogs.Pop();
      }
      Console.WriteLine("Dialog closed: " + dialog.Value);
      SystemMessage message = new SystemMessage(result);
      message.MessageData[DIALOG_HANDLE] = dialog.Key;
      message.MessageData[DIALOG_RESULT] = result;
      ServiceRegistration.Get<IMessageBroker>().Send(CHANNEL, message);
    }

    private Guid Push(string dialog)
    {
      Guid handle = Guid.NewGuid();
      lock (_dialogs)
        _dialogs.Push(new KeyValuePair<Guid, string>(handle, dialog));
      Console.WriteLine("Dialog: " + dialog);
      return handle;
    }

    private static bool SkinHas(string screenName)
    {
      if (SkinContext.SkinResources.GetResourceFilePath("screens\\" + screenName + ".xaml") != null)
        return true;
      ServiceRegistration.Get<ILogger>().Error("Screen '{0}' not found in the skin", screenName);
      return false;
    }
  }

  public delegate bool DialogCloseCallback(DialogResult dialogResult);

  /// <summary>
  /// Calls back when the dialog with the handle closes; a callback returning true ends the watch.
  /// </summary>
  public class DialogCloseWatcher : IDisposable
  {
    private readonly AsynchronousMessageQueue _messageQueue;
    private readonly Guid _dialogHandle;
    private readonly DialogCloseCallback _callback;

    public DialogCloseWatcher(object owner, Guid dialogHandle, DialogCloseCallback callback)
    {
      _dialogHandle = dialogHandle;
      _callback = callback;
      _messageQueue = new AsynchronousMessageQueue(owner, new[] { ScreenManager.CHANNEL });
      _messageQueue.MessageReceived += OnMessageReceived;
      _messageQueue.Start();
    }

    private void OnMessageReceived(AsynchronousMessageQueue queue, SystemMessage message)
    {
      if ((Guid)message.MessageData[ScreenManager.DIALOG_HANDLE] == _dialogHandle &&
          _callback((DialogResult)message.MessageData[ScreenManager.DIALOG_RESULT]))
        Dispose();
    }

    public void Dispose()
    {
      _messageQueue.Shutdown();
    }
  }
}

namespace MediaPortal.UI.Control.InputManager
{
  public enum Key
  {
    Pause
  }

  public interface IInputManager
  {
    void AddKeyBinding(Key key, Action action);
    void RemoveKeyBinding(Key key);
  }

  public class InputManager : IInputManager
  {
    private readonly Dictionary<Key, Action> _keyBindings = new Dictionary<Key, Action>();

    public void AddKeyBinding(Key key, Action action)
    {
      _keyBindings[key] = action;
    }

    public void RemoveKeyBinding(Key key)
    {
      _keyBindings.Remove(key);
    }

    public void KeyPressed(Key key)
    {
      Action action;
      if (_keyBindings.TryGetValue(key, out action))
        action();
    }
  }
}
