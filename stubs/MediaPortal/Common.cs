// Stands in for the media-centre host: the common services and types that the plug-ins call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MediaPortal.Common.Messaging;
using MediaPortal.Common.Settings;

namespace MediaPortal.Common
{
  public static class ServiceRegistration
  {
    private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

    public static T Get<T>()
    {
      return (T)_services[typeof(T)];
    }

    public static void Set<T>(T service)
    {
      _services[typeof(T)] = service;
    }
  }
}

namespace MediaPortal.Common.Commands
{
  public interface ICommand
  {
    void Execute();
  }

  public class MethodDelegateCommand : ICommand
  {
    private readonly Action _method;

    public MethodDelegateCommand(Action method)
    {
      _method = method;
    }

    public void Execute()
    {
      _method();
    }
  }
}

namespace MediaPortal.Common.General
{
  public abstract class AbstractProperty
  {
    public abstract object GetValue();
    public abstract void SetValue(object value);
  }

  /// <summary>
  /// A property the skin binds to; nothing is rendered, so it only holds its value.
  /// </summary>
  public class WProperty : AbstractProperty
  {
    private object _value;

    public WProperty(Type type) : this(type, type.IsValueType ? Activator.CreateInstance(type) : null) { }

    public WProperty(Type type, object value)
    {
      _value = value;
    }

    public override object GetValue()
    {
      return _value;
    }

    /// <summary>
    /// The value is stored with no notice of the change, while MediaPortal's properties call their
    /// attached change handlers when they get a new value. Those handlers are what keep bound skin
    /// controls up to date.
    /// </summary>
    public override void SetValue(object value)
    {
      _value = value;
    }
  }
}

namespace MediaPortal.Common.Logging
{
  /// <summary>
  /// Only Debug, Info and Error with a format string are declared here, while MediaPortal's ILogger
  /// also has Warn and Critical, and overloads that take an exception.
  /// </summary>
  public interface ILogger
  {
    void Debug(string format, params object[] args);
    void Info(string format, params object[] args);
    void Error(string format, params object[] args);
  }

  /// <summary>
  /// Writes a line for each entry to the host's log, standard error.
  /// </summary>
  public class Logger : ILogger
  {
    public void Debug(string format, params object[] args) { Write("Debug", format, args); }
    public void Info(string format, params object[] args) { Write("Info", format, args); }
    public void Error(string format, params object[] args) { Write("Error", format, args); }

    private static void Write(string level, string format, object[] args)
    {
      Console.Error.WriteLine("[" + level + "] " + (args.Length > 0 ? string.Format(format, args) : format));
    }
  }
}

namespace MediaPortal.Common.Localization
{
  public static class LocalizationHelper
  {
    private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

    /// <summary>
    /// Reads a plug-in's language file: &lt;Strings&gt; with &lt;String Key="Section.Name"&gt;text&lt;/String&gt;.
    /// </summary>
    internal static void AddLanguageFile(string path)
    {
      foreach (XElement text in XElement.Load(path).Elements("String"))
        _strings["[" + (string)text.Attribute("Key") + "]"] = text.Value;
    }

    public static string Translate(string text, params object[] args)
    {
      string format;
      return text != null && _strings.TryGetValue(text, out format) ? string.Format(format, args) : text;
    }
  }
}

namespace MediaPortal.Common.Settings
{
  public enum SettingScope
  {
    Global,
    User
  }

  [AttributeUsage(AttributeTargets.Property)]
  public class SettingAttribute : Attribute
  {
    /// <summary>
    /// There is one user here, so the scope makes no difference.
    /// </summary>
    public SettingAttribute(SettingScope settingScope, object defaultValue)
    {
      DefaultValue = defaultValue;
    }

    public object DefaultValue { get; private set; }
  }

  public interface ISettingsManager
  {
    T Load<T>() where T : new();
    void Save(object settingsObject);
  }

  /// <summary>
  /// Keeps each settings type in one XML file, an element per [Setting] property, in the host's
  /// Config folder.
  /// </summary>
  public class SettingsManager : ISettingsManager
  {
    private readonly string _folder;

    public SettingsManager(string folder)
    {
      _folder = folder;
    }

    public T Load<T>() where T : new()
    {
      T settings = new T();
      string file = FileOf(typeof(T));
      XElement saved = File.Exists(file) ? XElement.Load(file) : null;
      foreach (PropertyInfo property in SettingProperties(typeof(T)))
      {
        XElement value = saved == null ? null : saved.Element(property.Name);
        property.SetValue(settings, value == null
            ? property.GetCustomAttribute<SettingAttribute>().DefaultValue
            : Convert.ChangeType(value.Value, property.PropertyType, CultureInfo.InvariantCulture));
      }
      return settings;
    }

    public void Save(object settingsObject)
    {
      Directory.CreateDirectory(_folder);
      new XElement("Settings", SettingProperties(settingsObject.GetType()).Select(property =>
          new XElement(property.Name, Convert.ToString(property.GetValue(settingsObject), CultureInfo.InvariantCulture))))
          .Save(FileOf(settingsObject.GetType()));
    }

    private string FileOf(Type settingsType)
    {
      return Path.Combine(_folder, settingsType.FullName + ".xml");
    }

    private static IEnumerable<PropertyInfo> SettingProperties(Type settingsType)
    {
      return settingsType.GetProperties().Where(property => property.IsDefined(typeof(SettingAttribute)));
    }
  }
}

namespace MediaPortal.Common.Runtime
{
  public enum SystemState
  {
    Initializing,
    Running,
    ShuttingDown
  }

  public static class SystemMessaging
  {
    public const string CHANNEL = "SystemMessaging";
    public const string NEW_STATE = "NewState";

    public enum MessageType
    {
      SystemStateChanged
    }
  }

  public interface ISystemStateService
  {
    SystemState CurrentState { get; }
  }

  public class SystemStateService : ISystemStateService
  {
    public SystemState CurrentState { get; private set; }

    public void SwitchSystemState(SystemState newState)
    {
      CurrentState = newState;
      SystemMessage message = new SystemMessage(SystemMessaging.MessageType.SystemStateChanged);
      message.MessageData[SystemMessaging.NEW_STATE] = newState;
      ServiceRegistration.Get<IMessageBroker>().Send(SystemMessaging.CHANNEL, message);
    }
  }
}

namespace MediaPortal.Common.PluginManager
{
  public interface IPluginStateTracker
  {
    void Activated(PluginRuntime pluginRuntime);
    bool RequestEnd();
    void Stop();
    void Continue();
    void Shutdown();
  }

  /// <summary>
  /// A loaded plug-in, as its plugin.xml describes it.
  /// </summary>
  public class PluginRuntime
  {
    public string Name { get; set; }
    public IPluginStateTracker StateTracker { get; set; }
  }
}

namespace MediaPortal.Common.Configuration
{
  /// <summary>
  /// A setting of the host's configuration: Load, the value typed, then Save.
  /// </summary>
  public abstract class ConfigSetting
  {
    protected ISettingsManager SettingsManager
    {
      get { return ServiceRegistration.Get<ISettingsManager>(); }
    }

    public abstract void Load();

    public virtual void Save() { }

    /// <summary>
    /// The value as the configuration shows it and takes it typed.
    /// </summary>
    internal abstract string Text { get; set; }
  }
}

namespace MediaPortal.Common.Configuration.ConfigurationClasses
{
  public abstract class Entry : ConfigSetting
  {
    protected string _value;

    public abstract int DisplayLength { get; }

    internal override string Text
    {
      get { return _value; }
      set { _value = value; }
    }
  }

  public abstract class YesNo : ConfigSetting
  {
    protected bool _yes;

    internal override string Text
    {
      get { return _yes ? "Yes" : "No"; }
      set { _yes = string.Equals(value, "Yes", StringComparison.OrdinalIgnoreCase); }
    }
  }

  public abstract class NumberSelect : ConfigSetting
  {
    protected double _value;

    internal override string Text
    {
      get { return _value.ToString(CultureInfo.InvariantCulture); }
      set { _value = double.Parse(value, CultureInfo.InvariantCulture); }
    }
  }
}
