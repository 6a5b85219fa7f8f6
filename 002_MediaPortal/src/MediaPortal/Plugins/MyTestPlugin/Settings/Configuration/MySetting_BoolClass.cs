/*
 * Connects a yes/no configuration entry to MySetting_Bool: Load reads the stored flag and Save
 * writes the entry's flag back.
 */
using MediaPortal.Common.Configuration.ConfigurationClasses;
using MediaPortal.Common.Localization;

namespace MediaPortal.Plugins.MyTestPlugin.Settings.Configuration
{
  public class MySetting_BoolClass : YesNo
  {
    public override void Load()
    {
      _yes = SettingsManager.Load<MyTestPluginSettings>().MySetting_Bool;
    }

    public override void Save()
    {
      base.Save();
      // Reloading first keeps every other stored field unchanged when the whole object is saved.
      MyTestPluginSettings mynewsettings = SettingsManager.Load<MyTestPluginSettings>();
      mynewsettings.MySetting_Bool = _yes;
      SettingsManager.Save(mynewsettings);
    }
  }
}
