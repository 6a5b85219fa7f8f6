/*
 * Connects a text entry to MySetting_String, and when Save stores a value different from the one
 * Load read, it sends a ConfigurationChanged message on the plugin's channel. The MyTestPlugin
 * model listens on that channel and shows a timestamped status when the message arrives.
 */
using System;
using MediaPortal.Common.Configuration.ConfigurationClasses;
using MediaPortal.Common.Localization;
using MediaPortal.Common;
using MediaPortal.Common.Commands;
using MediaPortal.Common.Configuration;
using MediaPortal.Common.General;
using MediaPortal.Common.Logging;
using MyTestPlugin.Models;

namespace MediaPortal.Plugins.MyTestPlugin.Settings.Configuration
{
  public class MySetting_StringClass : Entry
  {
    /// <summary>
    /// Holds the value as it was at Load, and Save compares against it so an unchanged value sends
    /// no message.
    /// </summary>
    private string myvalue = string.Empty;
    public override void Load()
    {
      _value = SettingsManager.Load<MyTestPluginSettings>().MySetting_String;
      myvalue = _value;
    }

    public override void Save()
    {
      base.Save();
      MyTestPluginSettings mynewsettings = SettingsManager.Load<MyTestPluginSettings>();
      mynewsettings.MySetting_String = _value;
      SettingsManager.Save(mynewsettings);

      //if the setting has been changed from what it was when it was loaded, we need to notify
      if (_value!=myvalue)
      { 
        MyTestPluginMessaging.SendMyTestPluginMessage(MyTestPluginMessaging.MessageType.ConfigurationChanged);
        ServiceRegistration.Get<ILogger>().Debug("MySetting_StringClass:Load() Sending message at " + DateTime.Now.ToString());
      }

    }

    public override int DisplayLength
    {
      get { return 50; }
    }
  }
}
