/*
 * Connects a text entry to MyButton_Key, loading and saving the stored string by the same
 * reload-and-save steps as the other settings entries.
 */
using MediaPortal.Common.Configuration.ConfigurationClasses;
using MediaPortal.Common.Localization;

namespace MediaPortal.Plugins.MyTestPlugin.Settings.Configuration
{
  public class MySetting_KeyClass : Entry
  {
    public override void Load()
    {
      _value = SettingsManager.Load<MyTestPluginSettings>().MyButton_Key;
    }

    public override void Save()
    {
      base.Save();
      MyTestPluginSettings mynewsettings = SettingsManager.Load<MyTestPluginSettings>();
      mynewsettings.MyButton_Key = _value;
      SettingsManager.Save(mynewsettings);
    }

    public override int DisplayLength
    {
      // A fixed 50 replaces the base entry's display length.
      get { return 50; }
    }
  }
}
