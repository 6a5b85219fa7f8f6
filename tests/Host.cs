using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MediaPortal;

namespace Tests
{
  /// <summary>
  /// Runs the host by its own start routine on its build folder, as a person would start it, with
  /// a fresh Config folder for each test.
  /// </summary>
  public class HostTest
  {
    protected static readonly string HostFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "MediaPortal"));

    public HostTest()
    {
      if (Directory.Exists(Path.Combine(HostFolder, "Config")))
        Directory.Delete(Path.Combine(HostFolder, "Config"), true);
      Directory.SetCurrentDirectory(HostFolder);
    }

    /// <summary>
    /// Starts the host, types each line, quits; returns what the start, each line and the quit
    /// printed and logged: the output of the first line is at index 1.
    /// </summary>
    protected static string[] Session(params string[] lines)
    {
      List<string> outputs = new List<string> { Capture(Program.Start) };
      outputs.AddRange(lines.Select(line => Capture(() => Program.Execute(line))));
      outputs.Add(Capture(Program.Quit));
      return outputs.ToArray();
    }

    protected static string[] Lines(string output)
    {
      return output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    protected static string Capture(Action action)
    {
      StringWriter text = new StringWriter();
      TextWriter output = TextWriter.Synchronized(text);
      TextWriter standardOutput = Console.Out;
      TextWriter standardError = Console.Error;
      Console.SetOut(output);
      Console.SetError(output);
      try
      {
        action();
      }
      finally
      {
        Console.SetOut(standardOutput);
        Console.SetError(standardError);
      }
      return text.ToString();
    }
  }

  /// <summary>
  /// The TV access stand-in on its default port, started as its own program; Log holds what it
  /// printed.
  /// </summary>
  public sealed class TvAccessServer : IDisposable
  {
    private readonly Process _process;
    private readonly List<string> _log = new List<string>();

    public TvAccessServer(params string[] settings)
    {
      string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "TvAccessService", "TvAccessService.exe");
      _process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", settings))
      {
        UseShellExecute = false,
        RedirectStandardOutput = true
      });
      ManualResetEvent listening = new ManualResetEvent(false);
      _process.OutputDataReceived += (sender, e) =>
      {
        lock (_log)
          _log.Add(e.Data);
        if (e.Data != null && e.Data.Contains("listening"))
          listening.Set();
      };
      _process.BeginOutputReadLine();
      if (!listening.WaitOne(30000))
      {
        Dispose();
        throw new InvalidOperationException("TV access stand-in did not start: " + Log);
      }
    }

    public string Log
    {
      get { lock (_log) return string.Join("\n", _log); }
    }

    public void Dispose()
    {
      _process.Kill();
      _process.WaitForExit();
    }
  }
}
