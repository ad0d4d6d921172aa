/*
 * Runs a console host that reads a pipe suffix, a log4net configuration path and two second counts
 * from the command line, then builds an ImcProxyClient. It publishes that client over a .NET
 * Remoting TCP channel and starts it on the pipe suffix. The main thread then blocks until the
 * client stops running, then unpublishes it, unregisters the channel and disposes the client.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Himsa.Noah.IMC;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;

namespace Galmeria.Phoenix.HardwareAbstarction.IMCProxy.Console
{
  internal class Program
  {
    public Microsoft.Extensions.Logging.ILogger imcLog;
    private string channelName = "remTcp";
    private TcpChannel channel;

    private static void Main(string[] args)
    {
      var program = new Program();
      program.Start(args);
    }

    private void Start(string[] args)
    {
      var suffix = args[0];
      // The logger is created first because LogCommandLineArguments and the client both use
      // imcLog.
      var pathToLog4NetConfiguration = InitializeLogger(args[1]);
      LogCommandLineArguments(args, suffix, pathToLog4NetConfiguration);
      // args[2] and args[3] must be whole numbers of seconds, so "5" gives a five-second TimeSpan;
      // a missing or non-numeric argument throws here before any channel is opened.
      var waitAfterDisconnectSeconds = TimeSpan.FromSeconds(int.Parse(args[2]));
      var waitBeforeDisconnectSeconds = TimeSpan.FromSeconds(int.Parse(args[3]));
      var client = new ImcProxyClient(imcLog, waitAfterDisconnectSeconds, waitBeforeDisconnectSeconds);
      // The client is published on the channel before Start is called.
      InitializeTcpConnectionWithModule(client);
      client.Start(suffix);
      DisposeWhenClientDisconnected(client);
    }

    private void LogCommandLineArguments(string[] args, string pipeNameSuffix, string pathToLog4NetConfiguration)
    {
      imcLog.Log(Microsoft.Extensions.Logging.LogLevel.Information, $"Args count: {args.Length}");
      imcLog.Log(Microsoft.Extensions.Logging.LogLevel.Information,
        $@"Starting process with pipe suffix {pipeNameSuffix} and path to log4NetConfiguration {pathToLog4NetConfiguration}. Timeout: {args[2]} Heartbeat: {args[3]}");
    }

    private string InitializeLogger(string pathToLog4NetConfiguration)
    {
      imcLog = new Log4NetWrapper(pathToLog4NetConfiguration);
      return pathToLog4NetConfiguration;
    }

    private void DisposeWhenClientDisconnected(ImcProxyClient client)
    {
      try
      {
        // Blocks the main thread until the client's Running task ends; a failure is only logged,
        // so shutdown still proceeds.
        client.Running.Wait();
      }
      catch (Exception e)
      {
        imcLog.Log(Microsoft.Extensions.Logging.LogLevel.Error, $"Run finished with exception {e.Message}\n. {e.StackTrace}");
      }

      imcLog.Log(Microsoft.Extensions.Logging.LogLevel.Information, "Closing connection!");
      // Each shutdown step has its own try, so a failed disconnect still lets Dispose run.
      try
      {
        RemotingServices.Disconnect(client);
        ChannelServices.UnregisterChannel(channel);
      }
      catch (Exception e)
      {
        imcLog.Log(Microsoft.Extensions.Logging.LogLevel.Error,
          $"Exception when disconnecting from IMC application {e.Message}\n. {e.StackTrace}");
      }

      try
      {
        client.Dispose();
      }
      catch (Exception e)
      {
        imcLog.Log(Microsoft.Extensions.Logging.LogLevel.Error, $"Dispose finished with error: {e.Message}\n. {e.StackTrace}");
      }
    }

    private void InitializeTcpConnectionWithModule(ImcProxyClient client)
    {
      var provider = new BinaryServerFormatterSinkProvider
      {
        TypeFilterLevel = TypeFilterLevel.Full
      };

      // rejectRemoteRequests limits the channel on port 11162 to connections from the local
      // machine.
      IDictionary props = new Hashtable
      {
        ["port"] = 11162,
        ["typeFilterLevel"] = TypeFilterLevel.Full,
        ["rejectRemoteRequests"] = true,
        ["name"] = channelName
      };
      // If a channel with this name is already registered in the process, no channel is created
      // and the client is not marshalled.
      if (ChannelServices.RegisteredChannels.Any(ch => ch.ChannelName.Equals(channelName)))
        return;

      channel = new TcpChannel(props, null, provider);
      ChannelServices.RegisterChannel(channel, false);
      // Exposes the client instance at the URI "GalmeriaImcClient" as an IIMCClient, so IMC
      // callers reach this object.
      RemotingServices.Marshal(client, "GalmeriaImcClient", typeof(IIMCClient));
    }
  }
}
