// Stands in for the media-centre host's messaging: the broker and the asynchronous message queues.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MediaPortal.Common.Logging;

namespace MediaPortal.Common.Messaging
{
  public class SystemMessage
  {
    public SystemMessage(object messageType)
    {
      MessageType = messageType;
      MessageData = new Dictionary<string, object>();
    }

    public string ChannelName { get; set; }
    public object MessageType { get; private set; }
    public IDictionary<string, object> MessageData { get; private set; }
  }

  public interface IMessageBroker
  {
    void Send(string channelName, SystemMessage message);
  }

  public class MessageBroker : IMessageBroker
  {
    private readonly List<AsynchronousMessageQueue> _queues = new List<AsynchronousMessageQueue>();

    /// <summary>
    /// Queues the message on every started queue subscribed to the channel.
    /// </summary>
    public void Send(string channelName, SystemMessage message)
    {
      message.ChannelName = channelName;
      lock (_queues)
        foreach (AsynchronousMessageQueue queue in _queues)
          queue.Enqueue(message);
    }

    /// <summary>
    /// Returns when no queue has a message waiting or in hand. A handler's sends are queued while
    /// its own queue is still busy, and Send waits for the look at all queues, so one look is enough.
    /// </summary>
    public void WaitIdle()
    {
      while (true)
      {
        lock (_queues)
          if (_queues.All(queue => queue.Idle))
            return;
        Thread.Sleep(5);
      }
    }

    internal void Register(AsynchronousMessageQueue queue)
    {
      lock (_queues)
        _queues.Add(queue);
    }

    internal void Unregister(AsynchronousMessageQueue queue)
    {
      lock (_queues)
        _queues.Remove(queue);
    }
  }

  public delegate void MessageReceivedHandler(AsynchronousMessageQueue queue, SystemMessage message);

  /// <summary>
  /// Delivers the messages of its channels, in order, on its own thread.
  /// </summary>
  public class AsynchronousMessageQueue
  {
    private readonly HashSet<string> _channels;
    private readonly Queue<SystemMessage> _messages = new Queue<SystemMessage>();
    private MessageBroker _broker;
    private Thread _thread;
    private ThreadPriority _threadPriority = ThreadPriority.Normal;
    private bool _running;
    private bool _busy;

    public AsynchronousMessageQueue(object owner, IEnumerable<string> messageChannels)
    {
      _channels = new HashSet<string>(messageChannels);
    }

    public event MessageReceivedHandler MessageReceived;

    public ThreadPriority ThreadPriority
    {
      get { return _threadPriority; }
      set
      {
        _threadPriority = value;
        if (_thread != null)
          _thread.Priority = value;
      }
    }

    public void SubscribeToMessageChannel(string channel)
    {
      lock (_messages)
        _channels.Add(channel);
    }

    public void Start()
    {
      _broker = (MessageBroker)ServiceRegistration.Get<IMessageBroker>();
      _running = true;
      _thread = new Thread(DeliverMessages) { IsBackground = true, Priority = _threadPriority };
      _broker.Register(this);
      _thread.Start();
    }

    public void Shutdown()
    {
      _broker.Unregister(this);
      lock (_messages)
      {
        _running = false;
        Monitor.Pulse(_messages);
      }
    }

    internal bool Idle
    {
      get { lock (_messages) return _messages.Count == 0 && !_busy; }
    }

    internal void Enqueue(SystemMessage message)
    {
      lock (_messages)
        if (_channels.Contains(message.ChannelName))
        {
          _messages.Enqueue(message);
          Monitor.Pulse(_messages);
        }
    }

    private void DeliverMessages()
    {
      while (true)
      {
        SystemMessage message;
        lock (_messages)
        {
          _busy = false;
          while (_running && _messages.Count == 0)
            Monitor.Wait(_messages);
          if (!_running)
            return;
          message = _messages.Dequeue();
          _busy = true;
        }
        try
        {
          MessageReceivedHandler handler = MessageReceived;
          if (handler != null)
            handler(this, message);
        }
        catch (Exception e)
        {
          ServiceRegistration.Get<ILogger>().Error("Message on channel {0} not handled: {1}", message.ChannelName, e);
        }
      }
    }
  }
}
