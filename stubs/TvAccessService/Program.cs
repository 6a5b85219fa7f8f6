// Stands in for the TV server's access service: serves the contract that MyTestPlugin's provider
// calls, over BasicHttpBinding on this machine, keeps the settings written to it and prints each call.
// Usage: TvAccessService.exe [--port N] [tag=value ...]   (port 4322 when none is given)
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using MediaPortal.Plugins.MyTestPlugin.MPExtended;

namespace TvAccessService
{
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
  public class TVAccessService : ITVAccessService
  {
    private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();

    public TVAccessService(IEnumerable<string> initialSettings)
    {
      foreach (string setting in initialSettings)
      {
        string[] tagAndValue = setting.Split(new[] { '=' }, 2);
        _settings[tagAndValue[0]] = tagAndValue[1];
      }
    }

    public bool TestConnection()
    {
      Console.WriteLine("TestConnection");
      return true;
    }

    public string ReadSetting(string tag, string defaultValue)
    {
      string value;
      if (!_settings.TryGetValue(tag, out value))
        value = defaultValue;
      Console.WriteLine("ReadSetting " + tag + " = " + value);
      return value;
    }

    public void WriteSetting(string tag, string value)
    {
      _settings[tag] = value;
      Console.WriteLine("WriteSetting " + tag + " = " + value);
    }

    public static void Main(string[] args)
    {
      int port = 4322;
      List<string> initialSettings = new List<string>(args);
      if (args.Length > 1 && args[0] == "--port")
      {
        port = int.Parse(args[1]);
        initialSettings.RemoveRange(0, 2);
      }
      ServiceHost host = new ServiceHost(new TVAccessService(initialSettings), new Uri("http://localhost:" + port + "/TVAccessService"));
      host.AddServiceEndpoint(typeof(ITVAccessService), new BasicHttpBinding(), "");
      host.Open();
      Console.WriteLine("TV access service listening on port " + port);
      Thread.Sleep(Timeout.Infinite);
    }
  }
}
