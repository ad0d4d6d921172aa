// Stand-in for the measurement equipment's network server (a device not available here): it answers the service list over HTTP and the command protocol over TCP from 001's own FittingSimulator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gallavia.Audiometry;
using Gallavia.Common;
using Gallavia.FittingSimulator;
using Gallavia.FittingSystem;
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Gallavia.EquipmentServer
{
    /// <summary>
    /// Serves one simulated instrument: GET http://address:httpPort/services lists it with its
    /// "clfs" service on commandPort, and commandPort takes newline-terminated commands (JSON-RPC
    /// or plain) answered one JSON line each, as the FittingService's Transceiver expects.
    /// </summary>
    public sealed class EquipmentServer : IDisposable
    {
        private static readonly TimeSpan EventTimeout = TimeSpan.FromSeconds(20);
        private readonly IPAddress address;
        private readonly int httpPort;
        private readonly string model;
        private readonly string serverVersion;
        private TcpListener commandListener;
        private HttpListener httpListener;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly object gate = new object();

        private IFittingSystem simulator;
        private IEquipment equipment;
        private IProbeGUIDE probeGuide;
        private ISpeechmap speechmap;
        private ISpeechmapConfigs speechmapConfigs;
        private HashSet<string> calibratedStimuli;
        private List<ISide> probeGuideSides;
        private List<IMaxTMSPL> maxTmspl = new List<IMaxTMSPL>();

        // What "status" reports: the running test ("probeguide" or "measure") and its latest data.
        private volatile string runningTest;
        private volatile IMeasurementProgress lastProgress;

        /// <param name="serverVersion">The version the equipment reports; null reports the simulator's own.</param>
        public EquipmentServer(IPAddress address, int commandPort, int httpPort, string model, string serverVersion = null)
        {
            this.serverVersion = serverVersion;
            this.address = address;
            CommandPort = commandPort;
            this.httpPort = httpPort;
            this.model = model;
        }

        public int CommandPort { get; private set; }

        public string ServerVersion => serverVersion ?? equipment.serverversion;

        public void Start()
        {
            simulator = (IFittingSystem)Fittingimulator.getFittingSystem(model);
            equipment = Await<IEquipment>(h => simulator.onServerInfo += h, h => simulator.onServerInfo -= h, () => simulator.getServerInfo());
            probeGuide = simulator.getProbeGUIDE();
            speechmap = simulator.getSpeechmap();

            commandListener = new TcpListener(address, CommandPort);
            commandListener.Start();
            CommandPort = ((IPEndPoint)commandListener.LocalEndpoint).Port;
            Task.Run(AcceptCommands);

            if (httpPort >= 0)
            {
                httpListener = new HttpListener();
                httpListener.Prefixes.Add(string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}/", address, httpPort));
                httpListener.Start();
                Task.Run(ServeHttp);
            }
        }

        public void Dispose()
        {
            stop.Cancel();
            commandListener?.Stop();
            if (httpListener != null && httpListener.IsListening)
            {
                httpListener.Close();
            }
        }

        #region HTTP service list
        private async Task ServeHttp()
        {
            while (!stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await httpListener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                var response = context.Response;
                if (context.Request.Url.AbsolutePath.TrimEnd('/') == "/services")
                {
                    var bytes = Encoding.UTF8.GetBytes(ServicesXml());
                    response.ContentType = "text/xml";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }

                response.Close();
            }
        }

        internal string ServicesXml()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "<?xml version=\"1.0\"?><GallaviaServices><GallaviaServer model=\"{0}\" serial=\"{1}\" version=\"{2}\" />" +
                "<Service symbol=\"clfs\" name=\"Gallavia Closed-Loop Fitting System\" port=\"{3}\" avail=\"1\" enabled=\"1\" /></GallaviaServices>",
                equipment.model.symbol.name, equipment.serial, ServerVersion, CommandPort);
        }
        #endregion

        #region Command protocol
        private async Task AcceptCommands()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await commandListener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true })
            {
                string line;
                try
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        string reply;
                        lock (gate)
                        {
                            reply = Answer(line);
                        }

                        writer.WriteLine(reply);
                    }
                }
                catch (IOException)
                {
                    // The client closes its socket after every command.
                }
            }
        }

        /// <summary>
        /// Answers one command line with a JSON-RPC reply carrying "result" or "error".
        /// </summary>
        internal string Answer(string line)
        {
            JToken id = null;
            string commandText = line;
            if (line.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                var request = JObject.Parse(line);
                id = request["id"];
                commandText = (string)request["params"]?["command"] ?? string.Empty;
            }

            var words = commandText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var reply = new JObject { { "jsonrpc", "2.0" } };
            try
            {
                reply.Add("result", Execute(words.Length == 0 ? string.Empty : words[0], words.Skip(1).ToArray()));
            }
            catch (CommandException e)
            {
                reply.Add("error", new JObject { { "code", e.Code }, { "message", e.Message } });
            }

            reply.Add("id", id);
            return reply.ToString(Formatting.None);
        }

        private JToken Execute(string method, string[] args)
        {
            switch (method)
            {
                case "serverInfo":
                    return new JObject { { "model", equipment.model.symbol.name }, { "serial", equipment.serial }, { "version", ServerVersion } };
                case "checkVersion":
                    // The simulator reports this library's own version, so every client of it is compatible.
                    return "1";
                case "configure":
                    return Configure(args);
                case "setApp":
                    return SetApp(args);
                case "setTest":
                    return SetTest(args);
                case "status":
                    return Status();
                case "cancelTest":
                    return CancelTest();
                case "cancel":
                    return Flag(Await<bool>(h => probeGuide.onAppClose += h, h => probeGuide.onAppClose -= h, () => probeGuide.setAppClose()));
                case "getAppInfo":
                    return AppInfo();
                case "getAppConfigs":
                    return ModeConfigs(Mode(Arg(args, 1)), calibratedStimuli);
                case "equalize":
                    // The simulator equalizes inside its own measurement, so nothing stays busy here.
                    Mode(Arg(args, 0));
                    return "1";
                case "isCalibrated":
                    return Flag(Await<bool>(h => speechmap.onCalibrated += h, h => speechmap.onCalibrated -= h, () => speechmap.isCalibrated(Mode(Arg(args, 0)), SpeechmapSide(Arg(args, 1)))));
                case "isEqualized":
                    var equalized = Await<IEqualizedResults>(h => speechmap.onEqualized += h, h => speechmap.onEqualized -= h, () => speechmap.isEqualized(Mode(Arg(args, 0)), SpeechmapSide(Arg(args, 1))));
                    return new JObject { { "left", Flag(equalized.left) }, { "right", Flag(equalized.right) }, { "binaural", Flag(equalized.binaural) } };
                case "calculateTargets":
                    return CalculateTargets(args);
                case "setClientData":
                    return SetClientData(args);
                case "getClientData":
                    return ClientData(Await<Prescription>(h => speechmap.onGetClientData += h, h => speechmap.onGetClientData -= h, () => speechmap.getClientData()));
                case "getRECD":
                    var measuredRecd = Await<Assessment>(h => speechmap.onGetMeasuredRECD += h, h => speechmap.onGetMeasuredRECD -= h, () => speechmap.getMeasuredRECD(SpeechmapSide(Arg(args, 0))));
                    return new JObject { { "left", Recd(measuredRecd.LeftAudiometry?.recd) }, { "right", Recd(measuredRecd.RightAudiometry?.recd) } };
                case "getTestResults":
                    var results = Await<IMeasurementResults>(h => speechmap.onMeasurementResults += h, h => speechmap.onMeasurementResults -= h,
                        () => speechmap.getTestResults(Mode(Arg(args, 0)), SpeechmapSide(Arg(args, 1)), TestNumber(Arg(args, 2))));
                    return Results(results);
                default:
                    throw new CommandException(-32601, "Command not supported by the simulated equipment: " + method);
            }
        }

        private JToken Configure(string[] args)
        {
            if (args.Length == 0)
            {
                var configurations = Await<IConfigurations>(h => simulator.onGetConfiguration += h, h => simulator.onGetConfiguration -= h, () => simulator.GetConfiguration());
                maxTmspl = configurations.maxtmspl;
                var data = new JObject();
                foreach (var option in maxTmspl)
                {
                    data.Add(option.key, new JObject { { "title", option.title } });
                }

                return new JObject { { "maxtmspl", new JObject { { "title", "Max TM SPL" }, { "data", data } } } };
            }

            var index = Array.IndexOf(args, "-maxtmspl");
            var key = index >= 0 ? Arg(args, index + 1) : null;
            var choice = maxTmspl.FirstOrDefault(o => o.key == key);
            if (choice == null)
            {
                throw new CommandException(-32602, "Unknown max TM SPL: " + key);
            }

            return Flag(Await<bool>(h => simulator.onSetConfiguration += h, h => simulator.onSetConfiguration -= h, () => simulator.SetConfiguration(choice)));
        }

        private JToken SetApp(string[] args)
        {
            if (Arg(args, 0) != "probeguide")
            {
                throw new CommandException(-32602, "Unknown application: " + Arg(args, 0));
            }

            var side = ProbeGuideSide(Arg(args, 1));
            return Flag(Await<bool>(h => probeGuide.onAppOpen += h, h => probeGuide.onAppOpen -= h, () => probeGuide.setAppOpen(side)));
        }

        private JToken SetTest(string[] args)
        {
            if (Arg(args, 0) == "probeguide")
            {
                var side = ProbeGuideSide(Arg(args, 1));
                var measuring = Await<bool>(h => probeGuide.onMeasuring += h, h => probeGuide.onMeasuring -= h, () => probeGuide.startMeasurement(side));
                runningTest = measuring ? "probeguide" : null;
                return Flag(measuring);
            }

            if (Arg(args, 0) == "speechmap")
            {
                var mode = Mode(Arg(args, 1));
                var side = SpeechmapSide(Arg(args, 2));
                var test = TestNumber(Arg(args, 3));
                var stimulus = mode.stimuli.FirstOrDefault(s => s.key == Arg(args, 4)) ?? throw new CommandException(-32602, "Unknown stimulus: " + Arg(args, 4));
                var level = stimulus.levels.FirstOrDefault(l => l.key == Arg(args, 5)) ?? throw new CommandException(-32602, "Unknown level: " + Arg(args, 5));
                double? duration = args.Length > 6 ? double.Parse(args[6], CultureInfo.InvariantCulture) : (double?)null;

                runningTest = "measure";
                lastProgress = null;
                EventHandler<IMeasurementProgress> progress = null;
                EventHandler<IMeasurementResults> done = null;
                progress = (s, p) => lastProgress = p;
                done = (s, r) =>
                {
                    speechmap.onMeasurementProgress -= progress;
                    speechmap.onMeasurementResults -= done;
                    runningTest = null;
                };
                speechmap.onMeasurementProgress += progress;
                speechmap.onMeasurementResults += done;
                speechmap.setMeasurementTest(mode, side, test, stimulus, level, duration);
                return "1";
            }

            throw new CommandException(-32602, "Unknown test: " + Arg(args, 0));
        }

        private JToken Status()
        {
            var status = new JObject { { "id", runningTest ?? "none" }, { "status", runningTest == null ? "idle" : "busy" } };
            if (runningTest == "measure" && lastProgress != null)
            {
                status.Add("percentage", lastProgress.percentage);
                status.Add("left", new JObject { { "ltass", Levels(lastProgress.left_ltass) }, { "percentile30", Levels(lastProgress.left_percentile30) }, { "percentile99", Levels(lastProgress.left_percentile99) } });
                status.Add("right", new JObject { { "ltass", Levels(lastProgress.right_ltass) }, { "percentile30", Levels(lastProgress.right_percentile30) }, { "percentile99", Levels(lastProgress.right_percentile99) } });
            }

            return status;
        }

        private JToken CancelTest()
        {
            if (runningTest == "probeguide")
            {
                var measuring = Await<bool>(h => probeGuide.onMeasuring += h, h => probeGuide.onMeasuring -= h, () => probeGuide.cancelMeasurement());
                runningTest = measuring ? runningTest : null;
                return Flag(!measuring);
            }

            var cancelled = Await<bool>(h => speechmap.onCancelTest += h, h => speechmap.onCancelTest -= h, () => speechmap.cancelTest());
            if (cancelled)
            {
                runningTest = null;
            }

            return Flag(cancelled);
        }

        private JToken CalculateTargets(string[] args)
        {
            string Named(string name)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 ? Arg(args, i + 1) : null;
            }

            var side = SpeechmapSide(Named("-side"));
            var stimulus = Configs().modes.SelectMany(m => m.stimuli).FirstOrDefault(s => s.key == Named("-stimulus")) ?? throw new CommandException(-32602, "Unknown stimulus");
            var level = stimulus.levels.FirstOrDefault(l => l.key == Named("-level")) ?? throw new CommandException(-32602, "Unknown level");
            return Results(Await<IMeasurementResults>(h => speechmap.onCalculateTargets += h, h => speechmap.onCalculateTargets -= h, () => speechmap.calculateTargets(stimulus, level, side)));
        }
        #endregion

        /// <summary>
        /// "setClientData mode -target k -languagetype k -transducer k -leftinstrument k ... -lefthl { 20.0 _ 30.0 ... }":
        /// the prescription text is read back into the simulator's Prescription, keys looked up in the mode's tables.
        /// </summary>
        private JToken SetClientData(string[] args)
        {
            var mode = Mode(Arg(args, 0));
            var named = new Dictionary<string, List<string>>();
            for (var i = 1; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-", StringComparison.Ordinal) || i + 1 >= args.Length)
                {
                    continue;
                }

                var values = new List<string>();
                if (args[i + 1] == "{")
                {
                    var end = Array.IndexOf(args, "}", i + 2);
                    if (end < 0)
                    {
                        throw new CommandException(-32602, "Unterminated list: " + args[i]);
                    }

                    values.AddRange(args.Skip(i + 2).Take(end - i - 2));
                    named[args[i].Substring(1)] = values;
                    i = end;
                }
                else
                {
                    values.Add(args[i + 1]);
                    named[args[i].Substring(1)] = values;
                    i++;
                }
            }

            string Key(string name) => named.TryGetValue(name, out var v) ? v[0] : null;
            T Find<T>(IEnumerable<T> items, Func<T, string> key, string name) where T : class
            {
                var wanted = Key(name);
                return wanted == null || items == null ? null : items.FirstOrDefault(x => key(x) == wanted) ?? throw new CommandException(-32602, "Unknown " + name + ": " + wanted);
            }

            ICurve Curve(string name) => named.TryGetValue(name, out var v) ? Audiogram.fromLevelStrings(v) : null;

            var target = Find(mode.targets, t => t.key, "target");
            var leftInstrument = Find(mode.instruments, x => x.key, "leftinstrument");
            var rightInstrument = Find(mode.instruments, x => x.key, "rightinstrument");
            var fitting = new Fitting(
                Find(target?.transducers, x => x.key, "transducer"),
                leftInstrument,
                Find(leftInstrument?.ventings, x => x.key, "leftventing"),
                rightInstrument,
                Find(rightInstrument?.ventings, x => x.key, "rightventing"),
                Find(target?.binaural, x => x.key, "binaural"));

            Gallavia.Speechmap.Audiometry Ear(string side)
            {
                var hl = Curve(side + "hl");
                if (hl == null)
                {
                    return null;
                }

                var recdType = Find(mode.recdtypes, x => x.key, side + "recdtype");
                var recdEarpiece = Find(mode.recdearpieces, x => x.key, side + "recdearpiece");
                var recdData = Curve(side + "recddata");
                var recd = recdType == null || recdEarpiece == null || recdData == null ? null : new RECD(recdType, recdEarpiece, recdData.points);
                return new Gallavia.Speechmap.Audiometry(hl, Curve(side + "bc"), Curve(side + "ucl"), recd, Curve("nhlehl"));
            }

            var age = Key("age") == null ? null : Assessment.Age.Months(int.Parse(Key("age"), CultureInfo.InvariantCulture));
            var prescription = new Prescription(target, Find(target?.languagetypes, x => x.key, "languagetype"), fitting, new Assessment(age, Ear("left"), Ear("right")), Configs().sides);
            return Flag(Await<bool>(h => speechmap.onSetClientData += h, h => speechmap.onSetClientData -= h, () => speechmap.setClientData(mode, prescription)));
        }

        /// <summary>
        /// The simulator's prescription as the keyed reply the client reads; parts the prescription does not expose
        /// (language type, transducer, ventings, binaural) and missing ears are left out, which the client reads as null.
        /// </summary>
        /// <summary>A measured RECD as the client reads it back: its type, earpiece and one level per frequency of its type.</summary>
        private static JToken Recd(RECD recd)
        {
            if (recd == null)
            {
                return JValue.CreateNull();
            }

            return new JObject
            {
                { "recdtype", new JObject { { "key", recd.recdtype.key }, { "title", recd.recdtype.title } } },
                { "recdearpiece", new JObject { { "key", recd.recdearpiece.key }, { "title", recd.recdearpiece.title } } },
                { "recddata", Levels(recd.recddata, recd.recdtype.key == "wrecd" ? AudiogramWide.FREQUENCIES_WIDE : Audiogram.FREQUENCIES) },
            };
        }

        private static JToken ClientData(Prescription prescription)
        {
            var reply = new JObject();
            void Keyed(string name, string key, string title)
            {
                if (key != null)
                {
                    reply.Add(name, new JObject { { "key", key }, { "title", title } });
                }
            }

            void Curve(string name, ICurve curve)
            {
                if (curve != null)
                {
                    reply.Add(name, Levels(curve, curve is AudiogramWide ? AudiogramWide.FREQUENCIES_WIDE : Audiogram.FREQUENCIES));
                }
            }

            Keyed("target", prescription.target?.key, prescription.target?.title);
            Keyed("leftinstrument", prescription.fitting?.LeftInstrument?.key, prescription.fitting?.LeftInstrument?.title);
            Keyed("rightinstrument", prescription.fitting?.RightInstrument?.key, prescription.fitting?.RightInstrument?.title);
            var age = prescription.assessment?.ClientAge;
            if (age != null)
            {
                reply.Add("age", int.Parse(age.generate(), CultureInfo.InvariantCulture));
            }

            foreach (var ear in new[] { Tuple.Create("left", prescription.assessment?.LeftAudiometry), Tuple.Create("right", prescription.assessment?.RightAudiometry) })
            {
                Curve(ear.Item1 + "hl", ear.Item2?.hl);
                Curve(ear.Item1 + "bc", ear.Item2?.bc);
                Curve(ear.Item1 + "ucl", ear.Item2?.ucl);
            }

            return reply;
        }

        #region Speechmap configuration as the server's JSON tables
        private ISpeechmapConfigs Configs()
        {
            if (speechmapConfigs == null)
            {
                // The simulator tells calibrated stimuli only by leaving the others out when asked for calibrated speech only.
                var calibrated = Await<ISpeechmapConfigs>(h => speechmap.onSpeechmapConfigs += h, h => speechmap.onSpeechmapConfigs -= h, () => speechmap.getAppConfigurations(true));
                calibratedStimuli = new HashSet<string>(calibrated.modes.SelectMany(m => m.stimuli.Select(st => m.key + "/" + st.key)));
                speechmapConfigs = Await<ISpeechmapConfigs>(h => speechmap.onSpeechmapConfigs += h, h => speechmap.onSpeechmapConfigs -= h, () => speechmap.getAppConfigurations(false));
            }

            return speechmapConfigs;
        }

        private JToken AppInfo()
        {
            var configs = Configs();
            return new JObject
            {
                { "modes", Table("modes", configs.modes.Select(m => Tuple.Create(m.key, m.title, (JObject)null))) },
                { "sides", Table("sides", configs.sides.Select(s => Tuple.Create(s.key, s.title, (JObject)null))) },
                { "tests", Table("Tests", configs.testnumbers.Select(t => Tuple.Create(t.key, t.title, (JObject)null))) }
            };
        }

        private static JToken ModeConfigs(IMode mode, HashSet<string> calibratedStimuli)
        {
            return new JObject
            {
                { "targets", Table("Targets", mode.targets.Select(t => Tuple.Create(t.key, t.title, new JObject
                    {
                        { "hltransducer", Table("HL transducer", t.transducers.Select(x => Tuple.Create(x.key, x.title, (JObject)null))) },
                        { "binaural", Table("Binaural", t.binaural.Select(x => Tuple.Create(x.key, x.title, (JObject)null))) },
                        { "languagetype", Table("languagetype", t.languagetypes.Select(x => Tuple.Create(x.key, x.title, (JObject)null))) }
                    }))) },
                { "stimuli", Table("stimuli", mode.stimuli.Select(s => Tuple.Create(s.key, s.title, new JObject
                    {
                        { "level", Table("Level", s.levels.Select(x => Tuple.Create(x.key, x.title, (JObject)null))) },
                        { "calibrated", calibratedStimuli.Contains(mode.key + "/" + s.key) ? 1 : 0 }
                    }))) },
                { "instruments", Table("instruments", mode.instruments.Select(i => Tuple.Create(i.key, i.title, new JObject
                    {
                        { "venting", Table("venting", i.ventings.Select(x => Tuple.Create(x.key, x.title, (JObject)null))) }
                    }))) },
                { "recd", Table("RECD", new[]
                    {
                        Tuple.Create("recdtype", "recdtype", (JObject)Table("recdtype", mode.recdtypes.Select(x => Tuple.Create(x.key, x.title, (JObject)null)))["data"]),
                        Tuple.Create("recdearpiece", "recdearpiece", (JObject)Table("recdearpiece", mode.recdearpieces.Select(x => Tuple.Create(x.key, x.title, (JObject)null)))["data"])
                    }) }
            };
        }

        private static JObject Table(string title, IEnumerable<Tuple<string, string, JObject>> entries)
        {
            var data = new JObject();
            foreach (var entry in entries)
            {
                var item = new JObject { { "title", entry.Item2 } };
                if (entry.Item3 != null)
                {
                    item.Add("data", entry.Item3);
                }

                data.Add(entry.Item1, item);
            }

            return new JObject { { "title", title }, { "data", data } };
        }

        private IMode Mode(string key)
        {
            return Configs().modes.FirstOrDefault(m => m.key == key) ?? throw new CommandException(-32602, "Unknown mode: " + key);
        }

        private ISide SpeechmapSide(string key)
        {
            return Configs().sides.FirstOrDefault(s => s.key == key) ?? throw new CommandException(-32602, "Unknown side: " + key);
        }

        private ITestNumber TestNumber(string key)
        {
            return Configs().testnumbers.FirstOrDefault(t => t.key == key) ?? throw new CommandException(-32602, "Unknown test: " + key);
        }

        private ISide ProbeGuideSide(string key)
        {
            if (probeGuideSides == null)
            {
                probeGuideSides = Await<IConfigs>(h => probeGuide.onConfigs += h, h => probeGuide.onConfigs -= h, () => probeGuide.getAppConfigurations()).sides;
            }

            return probeGuideSides.FirstOrDefault(s => s.key == key) ?? throw new CommandException(-32602, "Unknown side: " + key);
        }
        #endregion

        #region Results as level lists
        private static JToken Results(IMeasurementResults results)
        {
            return new JObject
            {
                { "left", Side(results.left_targets, results.left_ltass, results.left_percentile30, results.left_percentile99, results.left_aidedsii, results.left_unaidedsii) },
                { "right", Side(results.right_targets, results.right_ltass, results.right_percentile30, results.right_percentile99, results.right_aidedsii, results.right_unaidedsii) }
            };
        }

        private static JToken Side(ICurve targets, ICurve ltass, ICurve p30, ICurve p99, double? aided, double? unaided)
        {
            if (targets == null && ltass == null && p30 == null && p99 == null && aided == null && unaided == null)
            {
                return JValue.CreateNull();
            }

            return new JObject
            {
                { "targets", Levels(targets, AudiogramWide.FREQUENCIES_WIDE) },
                { "ltass", Levels(ltass) },
                { "percentile30", Levels(p30) },
                { "percentile99", Levels(p99) },
                { "aidedsii", aided },
                { "unaidedsii", unaided }
            };
        }

        private static JToken Levels(ICurve curve)
        {
            return Levels(curve, Octave12thWide.FREQUENCIES_WIDE);
        }

        /// <summary>
        /// One level per frequency of the set, "_" where the curve has none, as the client's
        /// fromLevelStrings reads them back.
        /// </summary>
        private static JToken Levels(ICurve curve, List<IFrequency> frequencies)
        {
            if (curve == null)
            {
                return JValue.CreateNull();
            }

            return new JArray(frequencies.Select(f =>
            {
                var point = curve.points.FirstOrDefault(p => p.frequency == f);
                return point == null ? Gallavia.Audiometry.Point.UNDERSCORE : point.dB.ToString("0.0", CultureInfo.InvariantCulture);
            }));
        }
        #endregion

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }

        private static string Arg(string[] args, int index)
        {
            return index < args.Length ? args[index] : null;
        }

        /// <summary>
        /// Starts a simulator request and waits for the event that answers it.
        /// </summary>
        private static T Await<T>(Action<EventHandler<T>> subscribe, Action<EventHandler<T>> unsubscribe, Func<bool> start)
        {
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<T> handler = (sender, value) => answer.TrySetResult(value);
            subscribe(handler);
            try
            {
                start();
                if (!answer.Task.Wait(EventTimeout))
                {
                    throw new CommandException(-32000, "The simulator did not answer");
                }

                return answer.Task.Result;
            }
            finally
            {
                unsubscribe(handler);
            }
        }

        private sealed class CommandException : Exception
        {
            public CommandException(int code, string message)
                : base(message)
            {
                Code = code;
            }

            public int Code { get; }
        }
    }
}
