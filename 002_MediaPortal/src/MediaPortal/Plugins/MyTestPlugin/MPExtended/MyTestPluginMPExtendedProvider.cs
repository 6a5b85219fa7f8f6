using System.Collections.Generic;
using System.ServiceModel;
using MediaPortal.Common;
using MediaPortal.Common.Logging;
using MediaPortal.Common.Settings;
using MediaPortal.Plugins.MyTestPlugin.Settings;

namespace MediaPortal.Plugins.MyTestPlugin.MPExtended
{
  /// <summary>
  /// The TV server's access service, as far as this plug-in uses it.
  /// </summary>
  [ServiceContract]
  public interface ITVAccessService
  {
    [OperationContract]
    bool TestConnection();

    [OperationContract]
    string ReadSetting(string tag, string defaultValue);

    [OperationContract]
    void WriteSetting(string tag, string value);
  }

  public class ServerName
  {
    public string Name { get; set; }
    public int ServerIndex { get; set; }
  }

  public class Setting
  {
    public int ServerIndex { get; set; }
    public string Tag { get; set; }
    public string Value { get; set; }
  }

  /// <summary>
  /// Client of the access service of each TV server named in MyTestPluginSettings.TvServers; the
  /// server index is the position of its name there.
  /// </summary>
  public class MyTestPluginMPExtendedProvider
  {
    private readonly List<string> _serverNames = new List<string>();
    private readonly List<ITVAccessService> _servers = new List<ITVAccessService>();

    public void Init()
    {
      MyTestPluginSettings settings = ServiceRegistration.Get<ISettingsManager>().Load<MyTestPluginSettings>();
      foreach (string name in settings.TvServers.Split(','))
      {
        _serverNames.Add(name.Trim());
        _servers.Add(ChannelFactory<ITVAccessService>.CreateChannel(new BasicHttpBinding(),
            new EndpointAddress("http://" + name.Trim() + "/TVAccessService")));
      }
    }

    /// <summary>
    /// The servers that answer; an error is logged for each one that doesn't.
    /// </summary>
    public void GetConnectedServers(out List<ServerName> servers)
    {
      servers = new List<ServerName>();
      for (int i = 0; i < _servers.Count; i++)
      {
        try
        {
          if (_servers[i].TestConnection())
            servers.Add(new ServerName { Name = _serverNames[i], ServerIndex = i });
        }
        catch (CommunicationException e)
        {
          ServiceRegistration.Get<ILogger>().Error("TV server {0} does not answer: {1}", _serverNames[i], e.Message);
        }
      }
    }

    public void ReadSetting(int serverIndex, string tag, string defaultValue, out Setting setting)
    {
      setting = new Setting { ServerIndex = serverIndex, Tag = tag, Value = _servers[serverIndex].ReadSetting(tag, defaultValue) };
    }

    public void WriteSetting(int serverIndex, string tag, string value)
    {
      _servers[serverIndex].WriteSetting(tag, value);
    }

    public void DeInit()
    {
      foreach (ITVAccessService server in _servers)
        ((ICommunicationObject)server).Abort();
      _servers.Clear();
      _serverNames.Clear();
    }
  }
}
