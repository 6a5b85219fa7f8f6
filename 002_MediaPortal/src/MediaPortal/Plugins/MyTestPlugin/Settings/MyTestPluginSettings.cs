using MediaPortal.Common.Settings;

namespace MediaPortal.Plugins.MyTestPlugin.Settings
{
  /// <summary>
  /// The plug-in's settings, edited through its configuration classes and read by the model and
  /// the TV server provider.
  /// </summary>
  public class MyTestPluginSettings
  {
    [Setting(SettingScope.Global, "MyString")]
    public string MySetting_String { get; set; }

    [Setting(SettingScope.Global, false)]
    public bool MySetting_Bool { get; set; }

    [Setting(SettingScope.Global, 10)]
    public int MySetting_Int { get; set; }

    [Setting(SettingScope.Global, "Pause")]
    public string MyButton_Key { get; set; }

    /// <summary>
    /// The TV servers to connect to, as host:port, separated by commas.
    /// </summary>
    [Setting(SettingScope.Global, "localhost:4322")]
    public string TvServers { get; set; }
  }
}
