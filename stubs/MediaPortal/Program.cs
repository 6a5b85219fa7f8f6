// Stands in for the media-centre host's start: it registers the services, loads the plug-ins from
// their plugin.xml, then acts on typed lines as the skin's screens would, one at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MediaPortal.Common;
using MediaPortal.Common.Configuration;
using MediaPortal.Common.Localization;
using MediaPortal.Common.Logging;
using MediaPortal.Common.Messaging;
using MediaPortal.Common.PluginManager;
using MediaPortal.Common.Runtime;
using MediaPortal.Common.Settings;
using MediaPortal.UI.Control.InputManager;
using MediaPortal.UI.Presentation.Actions;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.UI.Presentation.Screens;
using MediaPortal.UI.Presentation.Workflow;
using MediaPortal.UI.SkinEngine.SkinManagement;
using MediaPortal.UI.SkinEngine.SpecialElements.Controls;

namespace MediaPortal
{
  public static class Program
  {
    private static List<PluginRuntime> _plugins;
    private static Dictionary<string, Guid> _modelIds;
    private static Dictionary<Guid, Type> _modelTypes;
    private static Dictionary<Guid, object> _models;
    private static Dictionary<string, Type> _configSettings;

    public static void Main()
    {
      Run(Console.In);
    }

    /// <summary>
    /// Starts the host in the current folder, acts on each line until "quit" or the end of input,
    /// then shuts down.
    /// </summary>
    public static void Run(TextReader input)
    {
      Start();
      string line;
      while ((line = input.ReadLine()) != null && line.Trim() != "quit")
        if (line.Trim().Length > 0)
          Execute(line.Trim());
      Quit();
    }

    public static void Start()
    {
      _plugins = new List<PluginRuntime>();
      _modelIds = new Dictionary<string, Guid>();
      _modelTypes = new Dictionary<Guid, Type>();
      _models = new Dictionary<Guid, object>();
      _configSettings = new Dictionary<string, Type>();
      string folder = Directory.GetCurrentDirectory();
      ServiceRegistration.Set<ILogger>(new Logger());
      ServiceRegistration.Set<ISettingsManager>(new SettingsManager(Path.Combine(folder, "Config")));
      ServiceRegistration.Set<IMessageBroker>(new MessageBroker());
      ServiceRegistration.Set<ISystemStateService>(new SystemStateService());
      ScreenManager screenManager = new ScreenManager();
      ServiceRegistration.Set<IScreenManager>(screenManager);
      ServiceRegistration.Set<IDialogManager>(screenManager);
      ServiceRegistration.Set<IInputManager>(new InputManager());
      WorkflowManager workflowManager = new WorkflowManager(GetModel);
      ServiceRegistration.Set<IWorkflowManager>(workflowManager);
      SkinContext.SkinResources = new SkinResources();

      foreach (string pluginFolder in Directory.GetDirectories(Path.Combine(folder, "Plugins")).OrderBy(name => name))
        if (File.Exists(Path.Combine(pluginFolder, "plugin.xml")))
          LoadPlugin(pluginFolder, workflowManager);
      workflowManager.NavigatePush(WorkflowManager.HOME_STATE_ID);
      SwitchSystemState(SystemState.Running);
    }

    public static void Quit()
    {
      SwitchSystemState(SystemState.ShuttingDown);
      foreach (PluginRuntime plugin in _plugins.Where(plugin => plugin.StateTracker != null))
        plugin.StateTracker.Shutdown();
      foreach (IDisposable model in _models.Values.OfType<IDisposable>())
        model.Dispose();
    }

    /// <summary>
    /// The model with this id, created on first use and kept; null when no plug-in registers it.
    /// </summary>
    public static object GetModel(Guid modelId)
    {
      object model;
      Type modelType;
      if (!_models.TryGetValue(modelId, out model) && _modelTypes.TryGetValue(modelId, out modelType))
        _models[modelId] = model = Activator.CreateInstance(modelType);
      return model;
    }

    /// <summary>
    /// Acts on one typed line (shared/HOST.md lists them), then waits until every message queue is
    /// idle.
    /// </summary>
    public static void Execute(string line)
    {
      try
      {
        ExecuteLine(line);
      }
      catch (Exception e)
      {
        Console.WriteLine("Error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
      }
      ((MessageBroker)ServiceRegistration.Get<IMessageBroker>()).WaitIdle();
    }

    private static void SwitchSystemState(SystemState state)
    {
      ((SystemStateService)ServiceRegistration.Get<ISystemStateService>()).SwitchSystemState(state);
      ((MessageBroker)ServiceRegistration.Get<IMessageBroker>()).WaitIdle();
    }

    private static void LoadPlugin(string pluginFolder, WorkflowManager workflowManager)
    {
      XElement plugin = XElement.Load(Path.Combine(pluginFolder, "plugin.xml"));
      // Here the assembly comes from an Assembly attribute of the root, and the models, states,
      // menu actions, settings, languages and skins are direct children of the root. MediaPortal's
      // plugin.xml instead names the assembly and state tracker inside a Runtime element, and
      // registers each item inside a Register element for its Location.
      Assembly assembly = Assembly.LoadFrom(Path.Combine(pluginFolder, (string)plugin.Attribute("Assembly")));
      foreach (XElement model in plugin.Elements("Model"))
      {
        Guid modelId = new Guid((string)model.Attribute("Id"));
        _modelIds[(string)model.Attribute("Name")] = modelId;
        _modelTypes[modelId] = assembly.GetType((string)model.Attribute("ClassName"), true);
      }
      foreach (XElement state in plugin.Elements("WorkflowState"))
      {
        Guid stateId = new Guid((string)state.Attribute("Id"));
        workflowManager.States[stateId] = new WorkflowState(stateId, (string)state.Attribute("Name"),
            (string)state.Attribute("DisplayLabel"), false, (string)state.Attribute("MainScreen"), false, false,
            new Guid((string)state.Attribute("WorkflowModel")), WorkflowType.Workflow);
      }
      foreach (XElement action in plugin.Elements("MenuAction"))
        workflowManager.MenuActions.Add(new WorkflowAction(new Guid((string)action.Attribute("Id")),
            (string)action.Attribute("DisplayTitle"), new Guid((string)action.Attribute("SourceState")),
            new Guid((string)action.Attribute("TargetState"))));
      foreach (XElement setting in plugin.Elements("ConfigSetting"))
        _configSettings[(string)setting.Attribute("Id")] = assembly.GetType((string)setting.Attribute("ClassName"), true);
      foreach (XElement language in plugin.Elements("Language"))
        LocalizationHelper.AddLanguageFile(Path.Combine(pluginFolder, (string)language.Attribute("Directory"), "strings_en.xml"));
      foreach (XElement skin in plugin.Elements("Skin"))
        SkinContext.SkinResources.SkinFolders.Add(Path.Combine(pluginFolder, (string)skin.Attribute("Directory")));

      PluginRuntime pluginRuntime = new PluginRuntime { Name = (string)plugin.Attribute("Name") };
      _plugins.Add(pluginRuntime);
      ServiceRegistration.Get<ILogger>().Info("Plug-in {0} loaded", pluginRuntime.Name);
      string stateTracker = (string)plugin.Attribute("StateTracker");
      if (stateTracker == null)
        return;
      pluginRuntime.StateTracker = (IPluginStateTracker)Activator.CreateInstance(assembly.GetType(stateTracker, true));
      pluginRuntime.StateTracker.Activated(pluginRuntime);
    }

    private static void ExecuteLine(string line)
    {
      string[] words = line.Split(new[] { ' ' }, 2);
      string rest = words.Length > 1 ? words[1].Trim() : null;
      switch (words[0])
      {
        case "key":
          ((InputManager)ServiceRegistration.Get<IInputManager>()).KeyPressed((Key)Enum.Parse(typeof(Key), rest));
          return;
        case "dialog":
          ((ScreenManager)ServiceRegistration.Get<IScreenManager>()).CloseDialog((DialogResult)Enum.Parse(typeof(DialogResult), rest));
          return;
        case "config":
          Configure(rest);
          return;
        case "notify":
          SystemMessage notification = new SystemMessage("Notification");
          notification.MessageData["Notification"] = rest;
          ServiceRegistration.Get<IMessageBroker>().Send("NotificationService", notification);
          return;
        case "disable":
          IPluginStateTracker tracker = _plugins.First(plugin => plugin.Name == rest).StateTracker;
          if (tracker == null)
            return;
          if (tracker.RequestEnd())
            tracker.Stop();
          else
            tracker.Continue();
          return;
        case "state":
          PrintState();
          return;
      }
      ExecuteModelLine(line);
    }

    /// <summary>
    /// Model.Property, Model.Property = text, Model.Method arg..., Model.List[i].
    /// </summary>
    private static void ExecuteModelLine(string line)
    {
      Match match = Regex.Match(line, @"^(\w+)\.(\w+)(?:\[(\d+)\])?\s*(=)?\s*(.*)$");
      if (!match.Success || !_modelIds.ContainsKey(match.Groups[1].Value))
        throw new ArgumentException("unknown line '" + line + "'");
      object model = GetModel(_modelIds[match.Groups[1].Value]);
      string member = match.Groups[2].Value;
      string text = match.Groups[5].Value;
      PropertyInfo property = model.GetType().GetProperty(member);
      if (match.Groups[3].Success)
        ListItemOf(match.Groups[1].Value, member, match.Groups[3].Value).Execute();
      else if (match.Groups[4].Success)
        property.SetValue(model, Convert.ChangeType(text, property.PropertyType, CultureInfo.InvariantCulture));
      else if (property != null && text.Length == 0)
        Print(property.GetValue(model));
      else
      {
        string[] args = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        MethodInfo method = model.GetType().GetMethods().FirstOrDefault(m => m.Name == member && m.GetParameters().Length == args.Length);
        if (method == null)
          throw new ArgumentException(match.Groups[1].Value + " has no " + member + " with " + args.Length + " argument(s)");
        method.Invoke(model, method.GetParameters().Select((parameter, i) => Argument(args[i], parameter.ParameterType)).ToArray());
      }
    }

    /// <summary>
    /// Model.List[i] passes that list item; other text is converted to the parameter's type.
    /// </summary>
    private static object Argument(string text, Type type)
    {
      Match item = Regex.Match(text, @"^(\w+)\.(\w+)\[(\d+)\]$");
      return item.Success
          ? ListItemOf(item.Groups[1].Value, item.Groups[2].Value, item.Groups[3].Value)
          : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    private static ListItem ListItemOf(string modelName, string listName, string index)
    {
      object model = GetModel(_modelIds[modelName]);
      return ((ItemsList)model.GetType().GetProperty(listName).GetValue(model))[int.Parse(index)];
    }

    private static void Print(object value)
    {
      ItemsList items = value as ItemsList;
      if (items == null)
      {
        Console.WriteLine(value is string ? LocalizationHelper.Translate((string)value) : value);
        return;
      }
      for (int i = 0; i < items.Count; i++)
        Console.WriteLine("[" + i + "] " + string.Join(", ", items[i].Labels.Select(label => label.Key + "=" + LocalizationHelper.Translate(label.Value))));
    }

    /// <summary>
    /// config &lt;setting id&gt; [value]: the host's configuration loads the setting, takes the value
    /// typed and saves it.
    /// </summary>
    private static void Configure(string text)
    {
      string[] words = text.Split(new[] { ' ' }, 2);
      ConfigSetting setting = (ConfigSetting)Activator.CreateInstance(_configSettings[words[0]]);
      setting.Load();
      if (words.Length > 1)
      {
        setting.Text = words[1];
        setting.Save();
      }
      Console.WriteLine(words[0] + " = " + setting.Text);
    }

    private static void PrintState()
    {
      ScreenManager screenManager = (ScreenManager)ServiceRegistration.Get<IScreenManager>();
      Console.WriteLine("Stack: " + string.Join(" > ", new WorkflowNavigationBar().NavigationItems.Select(item => LocalizationHelper.Translate(item.Label("Name", "")))));
      Console.WriteLine("Screen: " + screenManager.CurrentScreen);
      Console.WriteLine("Dialogs: " + string.Join(" | ", screenManager.Dialogs));
    }
  }
}
