/*
 * Connects a number selector to MySetting_Int, reading the stored integer on Load and writing the
 * selected value back on Save.
 */
using MediaPortal.Common.Configuration.ConfigurationClasses;
using MediaPortal.Common.Localization;

namespace MediaPortal.Plugins.MyTestPlugin.Settings.Configuration
{
  public class MySetting_IntClass : NumberSelect
  {
    public override void Load()
    {
      _value = SettingsManager.Load<MyTestPluginSettings>().MySetting_Int;
    }

    public override void Save()
    {
      base.Save();
      MyTestPluginSettings mynewsettings = SettingsManager.Load<MyTestPluginSettings>();
      // Casts the selector's value to the int that the settings field holds.
      mynewsettings.MySetting_Int = (int)_value;
      SettingsManager.Save(mynewsettings);
    }
  } 
}
