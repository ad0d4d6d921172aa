using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Gallavia.Exceptions;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32.SafeHandles;
using System.Collections.Generic;

namespace Gallavia.FittingSystem
{
    internal class Transceiver
    {
        [DllImport("kernel32.dll", EntryPoint = "GetStdHandle", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr GetStdHandle(int nStdHandle);

        [DllImport("kernel32.dll", EntryPoint = "AllocConsole", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern int AllocConsole();

        const int STD_OUTPUT_HANDLE = -11;
        const int MY_CODE_PAGE = 437;

        private static int COMMAND_TIMEOUT { get { return 60 * 1000; } } //60 second timeout.
        private static int CONNECTION_TIMEOUT { get { return 60 * 1000; } } // 60 second timeout
        private static int BUFFER { get { return 1024; } } //1k sized buffer

        private static Socket _socket;
        private IPEndPoint _ipEndPoint;
        private static List<Command> _commands = new List<Command>();
        private string _apiKey;
        private int _cmdID = 0;

        /// <summary>
        /// Both flags are readonly and false, so console and file echo run only if these
        /// initialisers change.
        /// </summary>
        internal readonly bool _SHOWDEBUGOUTPUT = false;
        internal readonly bool _OUTPUTTOFILE = false;
        internal readonly string _OUTPUTFILE = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\logfile.txt";

        internal Transceiver(IPEndPoint ipEndPoint, string apiKey)
        {
            _ipEndPoint = ipEndPoint;
            _apiKey = apiKey;
            showConsole();
        }

        ~Transceiver()
        {
           
        }

        internal IPEndPoint getIPEndPoint()
        {
            return _ipEndPoint;
        }

        internal bool SHOWDEBUGOUTPUT()
        {
            return _SHOWDEBUGOUTPUT;
        }

        private void showConsole()
        {
            if (_SHOWDEBUGOUTPUT)
            {
                // Try to output to console
                AllocConsole();
                IntPtr stdHandle = GetStdHandle(STD_OUTPUT_HANDLE);

                SafeFileHandle safeFileHandle = new SafeFileHandle(stdHandle, true);
                FileStream fileStream = new FileStream(safeFileHandle, FileAccess.Write);
                Encoding encoding = Encoding.GetEncoding(MY_CODE_PAGE);
                StreamWriter standardOutput = new StreamWriter(fileStream, encoding);
                standardOutput.AutoFlush = true;
                Console.SetOut(standardOutput);
            }
        }
        private void writeToFile(String _line)
        {
            // The two header lines are written only when the file is created. Later lines are
            // appended.
            if (!File.Exists(_OUTPUTFILE))
            {
                using (StreamWriter _sw = File.CreateText(_OUTPUTFILE))
                {
                    _sw.WriteLine("---- SelmeMex Log --- ");
                    _sw.WriteLine("---- " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + " --- ");
                }
            }
            using (StreamWriter _sw = File.AppendText(_OUTPUTFILE))
            {
                _sw.WriteLine(_line);
            }
        }

        /// <summary>
        /// Sends one command and waits for its turn in the queue. Returns the trimmed reply, or
        /// null when replyOptional is true.
        /// </summary>
        internal string command(String sendString, bool replyOptional = false)
        {
            string reply = null;
            // Stick everything functional in a try block. We want to make sure to kill the _socket on any error to ensure it is ready
            // for a new connection. 
            Command myCommand = decodeCommand(sendString);

            holdingPattern(myCommand);

            try
            {

                if (_socket == null || !_socket.Connected)
                {

                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    _socket.SendTimeout = COMMAND_TIMEOUT;
                    _socket.ReceiveTimeout = COMMAND_TIMEOUT;
                    _socket.SendBufferSize = BUFFER;
                    _socket.ReceiveBufferSize = BUFFER;
                    // Linger is off, so Close returns at once instead of waiting for unsent data.
                    _socket.LingerState = new LingerOption(false, 0);

                    // Connect!
                    _socket.Connect(_ipEndPoint);
                }

                if (_socket.Connected)
                {
                    // Send command
                    Byte[] msg = Encoding.ASCII.GetBytes(sendString + '\n');
                    _socket.Send(msg);

                    if (_SHOWDEBUGOUTPUT)
                    {
                        string line = DateTime.Now.ToString("hh:mm:ss.fff tt") + "\t---> " + sendString;
                        Console.WriteLine(line);
                        if(_OUTPUTTOFILE)
                            writeToFile(line);
                    }
                    // Read until we get a newline feed. We have to do this once
                    // because for some handy reaons the return from Receive is 512 every
                    // time even if it's a shorter string (which means the the extra is empty,
                    // so trimming alone doesn't work).
                    if (!replyOptional)
                    {
                            Byte[] reciev = new Byte[BUFFER];
                         // A reply may arrive over several receives, so chunks are appended until
                         // the text ends with a newline. The trim then removes that newline.
                         do 
                        {
                            int _recLength = _socket.Receive(reciev, BUFFER, SocketFlags.None);
                            reply = reply + Encoding.ASCII.GetString(reciev, 0, _recLength);
                        } while (!reply.EndsWith("\n"));

                        reply = reply.Trim();

                        if (_SHOWDEBUGOUTPUT)
                        {
                            string line = DateTime.Now.ToString("hh:mm:ss.fff tt") + "\t<--- " + reply;
                            Console.WriteLine(line);
                            if(_OUTPUTTOFILE)
                                writeToFile(line);
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                // Just in case something really bad happens, clear the queue.
                lock (_commands) _commands.Clear();
                // A socket failure, including a send or receive timeout after 60 seconds, empties
                // the whole list rather than only this command.
                throw new ServerException(ErrorEnum.ConnectionUnavailable, "Transceiver.command", sendString, e.Message);
            }
            finally
            {
                // Clean up our socket in all cases.
                if (_socket.Connected)
                    _socket.Shutdown(SocketShutdown.Both);
                // The socket is closed and nulled after every exchange, so the check above always
                // opens a fresh connection for each command.
                _socket.Close();
                _socket = null;

                // This removal releases the next waiting caller, and it runs whether the exchange
                // succeeded or threw.
                lock (_commands) _commands.Remove(myCommand);
            }
            return reply;
        }

        internal void holdingPattern(Command myCommand)
        {
            lock (_commands) _commands.Add(myCommand);

            // Wait until this command is at the top of queue. The idea here is to maintain synchronization,
            // in that we shouldn't send new commands until previous ones have been completed. This is mainly
            // in place due to some artifacts in Noah3 wherein some commands timeout unexpectedly. This will
            // spam the queue when the ack() forces a redo, so the hope is to / has thus far fixed ( I think)
            // the issue.
            if (_commands.Count > 1)
            {
                // Commands are matched by ID, so each caller polls every 100 ms until its own ID
                // reaches the head of the list. The head moves on only when the caller ahead
                // removes its entry in the finally block of command.
                while (!atHead(myCommand))
                {
                    Thread.Sleep(100);
                }
            }
        }

        // The queue is shared by every caller thread, so it is read and changed under its lock. A
        // queue emptied by a failed exchange lets the waiting command go.
        private static bool atHead(Command myCommand)
        {
            lock (_commands) return _commands.Count == 0 || _commands[0].ID == myCommand.ID;
        }

        internal String generateCommand(String version, String method, String[] args)
        {
            // The counter also advances for plain commands, so JSON ids skip values. A plain
            // command followed by a JSON one gives the JSON one id 2. Taken atomically: the probe guide's polling thread and a
            // cancel thread generate commands at once, and a shared id let both pass the holding pattern onto one socket.
            int cmdID = Interlocked.Increment(ref _cmdID);

            string reply;
            DateTime time = DateTime.Now;

            String strargs = null;

            // Add any arguments.
            if (args != null && args.Length > 0)
            {
                strargs = "";
                // Each argument is prefixed with a space, so ["a","b"] gives " a b". The JSON
                // command becomes "get a b", while the plain format gives "get  a b".
                foreach (String arg in args)
                    strargs += String.Format(" {0}", arg);
            }

            // Stub builder.
            if (String.IsNullOrEmpty(version))
            {
                if (String.IsNullOrEmpty(strargs))
                    reply = String.Format("{0}", method);
                else
                    reply = String.Format("{0} {1}", method, strargs);
            }
            else
            {
                JObject jsonRPC = new JObject();
                jsonRPC.Add("jsonrpc", "2.0"); // specify the JSON-RPC version
                jsonRPC.Add("method", version); // command method version
                JObject jsonParams = new JObject();
                jsonParams.Add("key", _apiKey);
                jsonParams.Add("command", String.Format("{0}{1}", method, strargs));
                // The timestamp uses the local time and the current culture's default format.
                jsonParams.Add("timestamp", time.ToString());
                jsonRPC.Add("params", jsonParams);
                jsonRPC.Add("id", cmdID); // appended to all commands as identifier

                reply = jsonRPC.ToString(Formatting.None);
            }
            return reply;
        }


        internal Command decodeCommand(string cmd)
        {
            int cmdID = 0;

            try
            {
                JObject tmp = new JObject();
                tmp = JObject.Parse(cmd);

                // For a JSON-RPC command, the queue ID is the same id that generateCommand wrote
                // into the message.
                cmdID = Int32.Parse(tmp["id"].ToString());
            }
            catch (Exception)
            {
                // Plain-text commands fail to parse as JSON and land here, so their queue IDs are
                // random rather than running ids.
                cmdID = new Random().Next();
            }
            return new Command(cmdID, cmd);
        }
    }
}
