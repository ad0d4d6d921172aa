using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DryIoc;

namespace Phoenix.Application.Tests;

/// <summary>
/// The Windows start's composition, read from the metadata of the Windows program's assemblies (103's net10.0-windows
/// output; WPF does not run here): the classes the brand and business-logic compositions register from their [Export]s,
/// the registrations the start's code makes (the plain start's container), and the views the modules register.
/// </summary>
[Collection("Start")]
public class WindowsCompositionTests
{
    private const string Composition = "Galmeria.Phoenix.Composition.";

    /// <summary>What only the Windows build of the start's code registers (176's resource dictionary provider).</summary>
    private static readonly string[] WindowsRegistrations = { "Galmeria.Phoenix.Application.ApplicationCore.IApplicationResourcesProvider" };

    [Fact]
    public void EveryExportOfTheWindowsStartHasAClassForEachImportAndEveryStepsViewIsRegistered()
    {
        var folder = WindowsProgramFolder();
        var runtime = Path.GetDirectoryName(typeof(object).Assembly.Location)!;
        using var context = new MetadataLoadContext(new PathAssemblyResolver(
            Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(runtime, "*.dll")).Concat(WindowsDesktopReferences())));

        // The assemblies the start scans for [Export]s: the brand composition's (177) and the business logic's (565), by
        // the file names their configurations hold.
        var brand = typeof(Galmeria.Phoenix.Application.Genie.Composition.ContainerConfiguration);
        var businessLogic = typeof(Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration);
        var uiFiles = Files(folder, (string[])brand.GetField("ApplicationAssemblies", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!);
        var businessLogicFiles = Files(folder, (string)businessLogic.GetField("AssemblyPattern", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!,
                (string)businessLogic.GetField("AudiologyServicePattern", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!)
            .Concat(((string[])businessLogic.GetField("MoreAssemblies", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!)
                .Select(file => Path.Combine(folder, file)).Where(File.Exists))
            .Where(file => Path.GetFileNameWithoutExtension(file) != businessLogic.Assembly.GetName().Name);
        var assemblies = uiFiles.Concat(businessLogicFiles).Distinct().Select(context.LoadFromAssemblyPath).ToList();
        var exported = assemblies.SelectMany(TypesOf).Where(t => t.IsClass && !t.IsAbstract && Exports(t).Any()).ToList();
        // The Windows user interface's classes (the brand composition's assemblies) and the classes their imports reach.
        var classesOf = exported.SelectMany(t => Exports(t).Select(service => (Service: Name(service), Class: t))).ToLookup(e => e.Service, e => e.Class);
        var windowsClasses = exported.Where(t => uiFiles.Contains(t.Assembly.Location)).ToList();
        var reached = windowsClasses.ToHashSet();
        for (var i = 0; i < windowsClasses.Count; i++)
        {
            windowsClasses.AddRange(Imports(windowsClasses[i]).SelectMany(import => classesOf[Name(Unwrapped(import))]).Where(reached.Add).ToList());
        }

        // Registered: every exported service (an [ImportingFactory] delegate of an exported class as well), and what the
        // start's code registers without a key (its compositions, as the plain start's container holds them).
        var registered = exported.SelectMany(t => Exports(t).Concat(t.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic).Where(IsImportingFactory)))
            .Select(Name).Concat(WindowsRegistrations).ToHashSet();
        var container = StartComposition.Compose();
        try
        {
            registered.UnionWith(container.GetServiceRegistrations().Where(r => r.OptionalServiceKey == null).Select(r => Name(r.ServiceType)));
        }
        finally
        {
            Galmeria.Phoenix.Application.ApplicationCore.ServiceLocator.SetLocatorProvider(null);
        }

        var missing = windowsClasses.SelectMany(type => Imports(type).Where(import => !Resolvable(import, registered))
                .Select(import => $"{type.FullName} imports {import}"))
            .ToList();
        Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        // The detect/connect window, the save-settings and represcribe dialogs and the acoustics panel's side data are built
        // through their importing constructors, each import resolved above.
        Assert.All(new[] { "GenieViews.DetectConnectOneWindow.DetectConnectOneWindowViewModel", "GenieViews.SaveSettings.SaveSettingsViewModel",
                "GenieViews.ReprescribeSettings.ReprescribeSettingsViewModel", "CommonUI.Support.AcousticsPanel.AcousticsFunctionsSideData" },
            name => Assert.NotEmpty(Imports(windowsClasses.Single(t => t.FullName == "Galmeria.Phoenix." + name))));

        // Every view the state machine's definition maps a step to is registered by a module of the composition.
        var composed = exported.SelectMany(BaseTypes).Where(t => assemblies.Contains(t.Assembly)).ToList();
        var categories = context.LoadFromAssemblyName("Phoenix.Application.CommonUI.Support").GetType("Galmeria.Phoenix.CommonUI.Support.Entertainment.EntertainmentCategory")!
            .GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => (int)f.GetRawConstantValue()!, f => f.Name);
        var factories = composed.GroupBy(t => t.Assembly).SelectMany(group => RegisteredViews(group.Key.Location, group.Select(Outermost).ToHashSet(), categories)).ToList();
        var views = factories.Select(f => f.View).ToHashSet();
        // The view model of each view a module registers is built by the container (176's view-model resolver).
        Assert.Empty(factories.Where(f => f.ViewModel != null && !registered.Contains(f.ViewModel)).Select(f => f.View + ": " + f.ViewModel).Distinct());
        // The screens whose jobs run without a window (WPF does not run here) are composed: each view model is a class the
        // container builds, reached from the Windows user interface.
        var screens = new[]
        {
            "FeedbackManager.FeedbackManagerGenieViewModel", "ProgramManager.ProgramManagerViewModel", "QuickTools.QuickToolsViewModel",
            "AutoFitStepAided.AutoFitStepAidedViewModel", "AutoFitStepFinish.AutoFitStepFinishViewModel",
            "InSituAudiometry.InSituAudiometryGenieViewModel", "PersonalProfile.PersonalProfileViewModel",
        }.Select(name => "Galmeria.Phoenix.GenieViews." + name);
        Assert.Empty(screens.Where(name => !registered.Contains(name) || windowsClasses.All(t => t.FullName != name)));
        var definition = XElement.Load(Path.Combine(folder, "ConfigurationData",
            "PlatformConfiguration.ComponentConfiguration.StateMachineEngine.StandardFittingStateMachineDefinition.xml"));
        var stepViews = definition.Descendants("ViewMapping").Elements("State").Select(s => (string)s.Attribute("view")!).ToList();
        Assert.Contains("ClientListView", stepViews);
        Assert.Empty(stepViews.Where(view => !views.Contains(view)));
        // The About dialog and the wait screens the code opens by name (each wait screen with its "Open<category>Entertainment").
        Assert.Empty(new[] { "AboutView", "DisconnectingEntertainmentView", "SwitchClientEntertainmentView", "AutoFitCommunicatingEntertainmentView",
            "VerifitCommunicatingEntertainmentView", "ExitInSituModeEntertainmentView" }.Where(view => !views.Contains(view)));
        // The dialogs and parts the brand's modules over the shared abstract ones register (the session-load errors, the
        // audiogram selector, the audio player), and the panels the buttons-and-indicators tool loads by name.
        var panels = Calls(Path.Combine(folder, "Phoenix.Application.GenieSharedViews.dll"), c => c == "Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.ButtonsAndIndicatorsViewModel")
            .SelectMany(call => call.Strings).Where(name => name.EndsWith("View", StringComparison.Ordinal)).ToList();
        Assert.Contains("VisualIndicatorsView", panels);
        Assert.Empty(new[] { "SessionLoadErrorView", "SessionLoadInvalidVersionView", "AudiogramSelectorView", "AudioPlayerView" }.Concat(panels)
            .Where(view => !views.Contains(view)));
        // The acoustics panel's request to close its dialog has a subscriber.
        Assert.True(uiFiles.SelectMany(file => Calls(file, _ => true)).Any(call => call.Method.EndsWith("::SubscribeToEvent", StringComparison.Ordinal)
            && call.Called.Kind == HandleKind.MethodSpecification && TypeArguments(call.Reader, (MethodSpecificationHandle)call.Called).First == "Galmeria.Phoenix.CommonUI.CloseDialogEvent"),
            "Nothing subscribes CloseDialogEvent");
    }

    [Fact]
    public void EveryBindingOfARegisteredViewNamesAPropertyOfItsViewModel()
    {
        var folder = WindowsProgramFolder();
        var runtime = Path.GetDirectoryName(typeof(object).Assembly.Location)!;
        using var context = new MetadataLoadContext(new PathAssemblyResolver(
            Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(runtime, "*.dll")).Concat(WindowsDesktopReferences())));
        var ui = Files(folder, (string[])typeof(Galmeria.Phoenix.Application.Genie.Composition.ContainerConfiguration)
            .GetField("ApplicationAssemblies", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Select(context.LoadFromAssemblyPath).ToList();
        var classes = ui.SelectMany(TypesOf).DistinctBy(t => t.FullName).ToDictionary(t => t.FullName!);
        var xmlns = new[] { "PresentationFramework", "PresentationCore", "WindowsBase" }.Select(context.LoadFromAssemblyName).Concat(ui)
            .SelectMany(a => a.GetCustomAttributesData().Where(d => d.AttributeType.Name == "XmlnsDefinitionAttribute")
                .Select(d => (Uri: (string)d.ConstructorArguments[0].Value!, Assembly: a, Namespace: (string)d.ConstructorArguments[1].Value!)))
            .ToLookup(d => d.Uri);
        var root = Path.GetFullPath(Path.Combine(folder, "..", "..", "..", ".."));
        var markup = Directory.EnumerateFiles(root, "*.xaml", SearchOption.AllDirectories)
            .Where(file => !file.Contains($"{Path.DirectorySeparatorChar}bin{Path.DirectorySeparatorChar}") && !file.Contains($"{Path.DirectorySeparatorChar}obj{Path.DirectorySeparatorChar}"))
            .Select(file => (Markup: file, Class: Regex.Match(File.ReadAllText(file), "x:Class=\"([^\"]+)\"").Groups[1].Value))
            .Where(x => x.Class.Length > 0).ToDictionary(x => x.Class, x => x.Markup);

        // Every pair a module's RegisterViewFactory names, with the markup of its view.
        var pairs = ui.SelectMany(a => RegisteredViews(a.Location, TypesOf(a).Select(Outermost).ToHashSet()))
            .Where(f => f.ViewModel != null && f.ViewClass != null && markup.ContainsKey(f.ViewClass)).Select(f => (View: f.ViewClass!, ViewModel: f.ViewModel!)).Distinct().ToList();
        Assert.Contains(("Galmeria.Phoenix.GenieViews.ClientList.ClientListView", "Galmeria.Phoenix.GenieViews.ClientList.ClientListViewModel"), pairs);
        var faults = pairs.SelectMany(pair =>
        {
            var own = classes[pair.View].Assembly;
            Type? TypeOf(XName name)
            {
                if (!name.NamespaceName.StartsWith("clr-namespace:", StringComparison.Ordinal))
                {
                    return xmlns[name.NamespaceName].Select(d => d.Assembly.GetType(d.Namespace + "." + name.LocalName)).FirstOrDefault(t => t != null);
                }

                var parts = name.NamespaceName["clr-namespace:".Length..].Split(";assembly=");
                return (parts.Length > 1 ? context.LoadFromAssemblyName(parts[1]) : own).GetType(parts[0] + "." + name.LocalName);
            }

            return classes.TryGetValue(pair.ViewModel, out var viewModel)
                ? BindingFaults(XElement.Load(markup[pair.View]), viewModel, TypeOf).Select(fault => $"{Path.GetFileName(markup[pair.View])} ({viewModel.Name}): {fault}")
                : new[] { pair.ViewModel + " is no class of the user interface" };
        }).Distinct().ToList();
        Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
    }

    [Fact]
    public void ThePreferencesWindowShowsEveryPanelTheModulesRegisterAndEachPanelFindsTheCommandsItReads()
    {
        // The panels the modules of the Windows user interface register in the preference panel region.
        var folder = WindowsProgramFolder();
        var registered = Files(folder, (string[])typeof(Galmeria.Phoenix.Application.Genie.Composition.ContainerConfiguration)
                .GetField("ApplicationAssemblies", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!)
            .SelectMany(file => Calls(file, _ => true))
            .Where(call => call.Method.EndsWith("::RegisterViewFactory", StringComparison.Ordinal) && call.Strings.Contains(Galmeria.Phoenix.CommonUI.RegionNames.PreferencePanelRegion))
            .Select(call => call.Strings[0]).ToHashSet();
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            // 179's PreferencesViewModel.LoadPanels (WPF) creates the panels the layout names that are registered: every one.
            var layout = container.Resolve<Galmeria.Phoenix.Configuration.ComponentConfiguration.IQueryComponentConfiguration>().GetConfigurationDocument("CommonUI", "PreferenceLayoutView");
            Assert.Contains("PasswordProtectionPreferencesView", registered);
            Assert.Equal(registered.Order(), layout.Descendants("Panel").Select(panel => (string)panel.Attribute("ViewName")!).Order());

            // Each panel loads its group's layout through 174's preference manager; the panels that read commands by id find them.
            var preferences = container.Resolve<Galmeria.Phoenix.CommonUI.Preferences.IPreferenceManager>();
            Assert.All(new[] { "Update", "Telecoil", "PediatricFittingMode", "MeasurementModules", "DataLogging", "QuickTools", "Graphs", "RemoteAssistance",
                "CommunicationMedium", "BatteryProtectionMode", "Print", "Controls", "Password", "InSituAudiometry", "DataSettings" }, group => Assert.NotEmpty(preferences.LoadConfiguration(group).Elements));
            Assert.Equal(new[] { "IsPediatricFittingModeAllowed", "ShowPediatricPanelAtLeastOnce" }, preferences.LoadConfiguration("PediatricFittingMode").Elements.Select(e => e.Id));
            Assert.Equal("0", preferences.LoadConfiguration("Password").Elements.Single(e => e.Id == "ProtectionStatus").Options.First().Id);
            Assert.Equal(new[] { "AudiologicalView", "SPLogram", "FLogram", "TechnicalView" },
                preferences.LoadConfiguration("Print").Elements.Single(e => e.Id == "GraphCategory").Options.Select(o => o.Id));
            var measurementModules = preferences.LoadConfiguration("MeasurementModules").Elements;
            Assert.Contains(measurementModules, e => e.Id == "AutoFitModules");
            Assert.Contains(measurementModules.Single(e => e.Id == "AutoFitRemProcedure").Options, o => o.Id == "Speechmapping");
        }
        finally
        {
            Galmeria.Phoenix.Application.ApplicationCore.ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>The Windows program's folder: 103's output of the configuration this test is built in.</summary>
    internal static string WindowsProgramFolder()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        var configuration = directory.Parent!.Name;
        while (!File.Exists(Path.Combine(directory.FullName, "Build.slnx")))
        {
            directory = directory.Parent!;
        }

        var folder = Path.Combine(directory.FullName, "103_GalmeriaPhoenixApplicationBootst", "bin", configuration, "net10.0-windows");
        Assert.True(Directory.Exists(folder), folder + " is not built");
        return folder;
    }

    /// <summary>The WPF and Windows Forms reference assemblies the Windows targeting pack brings.</summary>
    private static IEnumerable<string> WindowsDesktopReferences()
    {
        var packages = Environment.GetEnvironmentVariable("NUGET_PACKAGES")
                       ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
        var pack = new DirectoryInfo(Path.Combine(packages, "microsoft.windowsdesktop.app.ref"));
        return pack.Exists
            ? pack.GetDirectories().OrderByDescending(d => d.Name).Take(1).SelectMany(d => Directory.GetFiles(Path.Combine(d.FullName, "ref", "net10.0"), "*.dll"))
            : Enumerable.Empty<string>();
    }

    private static IEnumerable<string> Files(string folder, params string[] patterns) => patterns.SelectMany(pattern => Directory.GetFiles(folder, pattern));

    private static IEnumerable<Type> TypesOf(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException exception)
        {
            return exception.Types.Where(t => t != null)!;
        }
    }

    /// <summary>The service types of a class's [Export]s (the class itself when an export names none).</summary>
    private static IEnumerable<Type> Exports(Type type) =>
        type.GetCustomAttributesData().Where(a => a.AttributeType.FullName!.StartsWith(Composition + "ExportAttribute", StringComparison.Ordinal))
            .SelectMany<CustomAttributeData, Type>(a =>
            {
                var named = a.ConstructorArguments.Concat(a.NamedArguments.Select(n => n.TypedValue))
                    .SelectMany(arg => arg.Value as IEnumerable<CustomAttributeTypedArgument> ?? new[] { arg })
                    .Select(arg => arg.Value).OfType<Type>()
                    .Concat(a.AttributeType.IsGenericType ? a.AttributeType.GetGenericArguments() : Type.EmptyTypes).ToList();
                return named.Count > 0 ? named : new[] { type };
            });

    private static bool IsImportingFactory(Type type) =>
        type.BaseType?.FullName == "System.MulticastDelegate" && type.GetCustomAttributesData().Any(a => a.AttributeType.FullName == Composition + "ImportingFactoryAttribute");

    /// <summary>
    /// The imports of the constructor the composition builds the class with ([ImportingConstructor], else the widest
    /// public one) that must be there: neither optional nor given by the class's [ImportingFactory] delegate.
    /// </summary>
    private static IEnumerable<Type> Imports(Type type)
    {
        var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var constructor = constructors.SingleOrDefault(c => c.GetCustomAttributesData().Any(a => a.AttributeType.FullName == Composition + "ImportingConstructorAttribute"))
                          ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
        var given = type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic).Where(IsImportingFactory)
            .SelectMany(d => d.GetMethod("Invoke")!.GetParameters().Select(p => p.Name)).ToHashSet();
        return constructor.GetParameters()
            .Where(p => !p.HasDefaultValue && !given.Contains(p.Name) && !p.GetCustomAttributesData().Any(a =>
                a.AttributeType.FullName == Composition + "InstanceAttribute" && a.NamedArguments.Any(n => n.MemberName == "IsOptional" && (bool)n.TypedValue.Value!)))
            .Select(p => p.ParameterType);
    }

    /// <summary>As the start's container resolves a service: registered (an open generic by its definition), the container
    /// itself, a collection (any number), Lazy of a resolvable service, a factory of one.</summary>
    private static bool Resolvable(Type type, HashSet<string> registered)
    {
        if (registered.Contains(Name(type)) || type.IsArray || type.Namespace == "DryIoc" || type.FullName == "System.IServiceProvider")
        {
            return true;
        }

        if (!type.IsGenericType)
        {
            return false;
        }

        var definition = type.GetGenericTypeDefinition().FullName!;
        var arguments = type.GetGenericArguments();
        return registered.Contains(definition)
               || definition.StartsWith("System.Collections.Generic.I", StringComparison.Ordinal) && arguments.Length == 1
               || definition == "System.Lazy`1" && Resolvable(arguments[0], registered)
               || definition.StartsWith("System.Func`", StringComparison.Ordinal) && Resolvable(arguments[^1], registered);
    }

    private static Type Unwrapped(Type type) => type.IsGenericType && type.GetGenericTypeDefinition().FullName == "System.Lazy`1" ? type.GetGenericArguments()[0] : type;

    private static string Name(Type type) => type.IsGenericType ? type.GetGenericTypeDefinition().FullName! : type.FullName!;

    private static string Outermost(Type type) => type.DeclaringType != null ? Outermost(type.DeclaringType) : Name(type);

    private static IEnumerable<Type> BaseTypes(Type type)
    {
        for (var current = type; current != null && current.FullName != "System.Object"; current = current.BaseType)
        {
            yield return current;
        }
    }

    /// <summary>
    /// The views the given classes (and the lambdas nested in them) register: for each call of a module's
    /// RegisterViewFactory, the first string loaded for it (its view name; the region's name follows it), its view model
    /// type argument and its view class type argument (each null when it is a generic parameter); for each call of 174's
    /// EntertainmentModuleBase.Register with one of the given categories, the view it names "&lt;category&gt;EntertainmentView"
    /// (with the command "Open&lt;category&gt;Entertainment").
    /// </summary>
    private static IEnumerable<(string View, string? ViewModel, string? ViewClass)> RegisteredViews(string assemblyFile, HashSet<string> classes,
        IReadOnlyDictionary<int, string>? categories = null)
    {
        var names = new List<(string, string?, string?)>();
        foreach (var (reader, called, method, strings, constant) in Calls(assemblyFile, classes.Contains))
        {
            if (method.EndsWith("::RegisterViewFactory", StringComparison.Ordinal) && strings.Length > 0)
            {
                var (viewClass, viewModel) = called.Kind == HandleKind.MethodSpecification ? TypeArguments(reader, (MethodSpecificationHandle)called) : (null, null);
                names.Add((strings[0], viewModel, viewClass));
            }
            else if (method.EndsWith("EntertainmentModuleBase::Register", StringComparison.Ordinal) && constant is { } value && categories != null
                     && categories.TryGetValue(value, out var category))
            {
                names.Add((category + "EntertainmentView", null, null));
            }
        }

        return names;
    }

    /// <summary>
    /// The calls the methods of the given classes (and of the lambdas nested in them) make, in the order of their IL: the
    /// method called ("type::name"), the strings loaded since the call before it (a string put into a field, as into a
    /// variable its lambda captures, where the field is read) and the integer loaded right before it.
    /// </summary>
    internal static IEnumerable<(MetadataReader Reader, EntityHandle Called, string Method, string[] Strings, int? Constant)> Calls(string assemblyFile,
        Func<string, bool> isClass)
    {
        var opCodes = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)!).ToDictionary(o => (ushort)o.Value);
        using var pe = new PEReader(File.OpenRead(assemblyFile));
        var reader = pe.GetMetadataReader();
        foreach (var typeHandle in reader.TypeDefinitions)
        {
            var outer = reader.GetTypeDefinition(typeHandle);
            while (outer.GetDeclaringType() is { IsNil: false } declaring)
            {
                outer = reader.GetTypeDefinition(declaring);
            }

            if (!isClass(reader.GetString(outer.Namespace) + "." + reader.GetString(outer.Name)))
            {
                continue;
            }

            foreach (var methodHandle in reader.GetTypeDefinition(typeHandle).GetMethods())
            {
                var method = reader.GetMethodDefinition(methodHandle);
                if (method.RelativeVirtualAddress == 0)
                {
                    continue;
                }

                var il = pe.GetMethodBody(method.RelativeVirtualAddress).GetILBytes();
                var strings = new List<string>();
                var fields = new Dictionary<int, string>();
                int? constant = null;
                var previous = OpCodes.Nop;
                for (var offset = 0; offset < il.Length;)
                {
                    var code = il[offset] == 0xFE ? opCodes[(ushort)(0xFE00 | il[offset + 1])] : opCodes[il[offset]];
                    offset += code.Size;
                    var operand = offset + 4 <= il.Length ? BitConverter.ToInt32(il, offset) : 0;
                    if (code == OpCodes.Ldstr)
                    {
                        strings.Add(reader.GetUserString(MetadataTokens.UserStringHandle(operand & 0xFFFFFF)));
                    }
                    else if (code == OpCodes.Stfld && previous == OpCodes.Ldstr)
                    {
                        fields[operand] = strings[^1];
                        strings.RemoveAt(strings.Count - 1);
                    }
                    else if (code == OpCodes.Ldfld && fields.TryGetValue(operand, out var field))
                    {
                        strings.Add(field);
                    }
                    else if (code == OpCodes.Call || code == OpCodes.Callvirt)
                    {
                        var called = MetadataTokens.EntityHandle(operand);
                        yield return (reader, called, DeclaringType(reader, called) + "::" + MethodName(reader, called), strings.ToArray(), constant);
                        strings.Clear();
                    }

                    // ldc.i4.m1 to ldc.i4.8 (0x15 to 0x1E), ldc.i4.s, ldc.i4
                    previous = code;
                    constant = code == OpCodes.Ldc_I4 ? operand : code == OpCodes.Ldc_I4_S ? (sbyte)il[offset] : code.Value is >= 0x15 and <= 0x1E ? code.Value - 0x16 : null;
                    offset += code.OperandType switch
                    {
                        OperandType.InlineNone => 0,
                        OperandType.ShortInlineBrTarget or OperandType.ShortInlineI or OperandType.ShortInlineVar => 1,
                        OperandType.InlineVar => 2,
                        OperandType.InlineI8 or OperandType.InlineR => 8,
                        OperandType.InlineSwitch => 4 + 4 * operand,
                        _ => 4,
                    };
                }
            }
        }
    }

    /// <summary>The full names of a generic method's first and last type arguments when they are classes.</summary>
    private static (string? First, string? Last) TypeArguments(MetadataReader reader, MethodSpecificationHandle handle)
    {
        var blob = reader.GetBlobReader(reader.GetMethodSpecification(handle).Signature);
        blob.ReadByte();
        string? first = null, last = null;
        for (int count = blob.ReadCompressedInteger(), i = count; i > 0; i--)
        {
            var code = blob.ReadSignatureTypeCode();
            last = code == SignatureTypeCode.TypeHandle ? TypeName(reader, blob.ReadTypeHandle()) : null;
            first = i == count ? last : first;
            if (code != SignatureTypeCode.TypeHandle && i > 1)
            {
                // Only the first (the view) and the last argument (the view model) are wanted: an earlier one that is no
                // plain class ends the reading.
                return (first, null);
            }
        }

        return (first, last);
    }

    private static string TypeName(MetadataReader reader, EntityHandle handle)
    {
        if (handle.Kind == HandleKind.TypeDefinition)
        {
            var definition = reader.GetTypeDefinition((TypeDefinitionHandle)handle);
            return definition.GetDeclaringType() is { IsNil: false } declaring
                ? TypeName(reader, declaring) + "+" + reader.GetString(definition.Name)
                : reader.GetString(definition.Namespace) + "." + reader.GetString(definition.Name);
        }

        var reference = reader.GetTypeReference((TypeReferenceHandle)handle);
        return reference.ResolutionScope.Kind == HandleKind.TypeReference
            ? TypeName(reader, reference.ResolutionScope) + "+" + reader.GetString(reference.Name)
            : reader.GetString(reference.Namespace) + "." + reader.GetString(reference.Name);
    }

    /// <summary>The WPF properties (under System.Windows) whose metadata binds them both ways where a binding names no mode.</summary>
    private static readonly HashSet<string> TwoWayByDefault = new[]
    {
        "Controls.TextBox.Text", "Controls.ComboBox.Text", "Controls.ComboBox.IsDropDownOpen", "Controls.Primitives.Selector.SelectedItem",
        "Controls.Primitives.Selector.SelectedValue", "Controls.Primitives.Selector.SelectedIndex", "Controls.Primitives.ToggleButton.IsChecked",
        "Controls.Primitives.RangeBase.Value", "Controls.Primitives.Popup.IsOpen", "Controls.Expander.IsExpanded", "Controls.ListBoxItem.IsSelected",
        "Controls.TabItem.IsSelected", "Controls.TreeViewItem.IsSelected", "Controls.TreeViewItem.IsExpanded", "Controls.MenuItem.IsChecked",
        "Controls.DatePicker.SelectedDate", "Controls.Calendar.SelectedDate", "Documents.Run.Text",
    }.Select(property => "System.Windows." + property).ToHashSet();

    /// <summary>
    /// The faults of a view's bindings to its data context (the view model; inside a template, the template's DataType, none
    /// known without one or below an element that sets its own DataContext): a path whose first name is no public property
    /// of the context's class, and a binding both ways to a property without a public setter. A binding with an element
    /// name, a relative source or a source of its own does not read the data context.
    /// </summary>
    private static IEnumerable<string> BindingFaults(XElement element, Type? context, Func<XName, Type?> typeOf)
    {
        var name = element.Name.LocalName;
        if (!name.Contains('.') && name.EndsWith("Template", StringComparison.Ordinal))
        {
            var dataType = ((string?)element.Attribute("DataType"))?.Trim('{', '}').Replace("x:Type ", string.Empty).Trim().Split(':');
            context = dataType == null ? null
                : typeOf((dataType.Length > 1 ? element.GetNamespaceOfPrefix(dataType[0])! : element.GetDefaultNamespace()) + dataType[^1]);
        }

        foreach (var attribute in element.Attributes().OrderBy(a => a.Name.LocalName != "DataContext"))
        {
            if (context != null && Regex.IsMatch(attribute.Value, @"^\{Binding[\s}]") && BindingFault(element, attribute.Name.LocalName, attribute.Value, context, typeOf) is { } fault)
            {
                yield return fault;
            }

            context = attribute.Name.LocalName == "DataContext" ? null : context;
        }

        foreach (var fault in element.Elements().SelectMany(child => BindingFaults(child, context, typeOf)))
        {
            yield return fault;
        }
    }

    private static string? BindingFault(XElement target, string property, string markup, Type context, Func<XName, Type?> typeOf)
    {
        var arguments = BindingArguments(markup);
        var path = arguments.GetValueOrDefault("Path", string.Empty);
        if (new[] { "ElementName", "RelativeSource", "Source" }.Any(arguments.ContainsKey) || path is "" or "." || path[0] is '(' or '[')
        {
            return null;
        }

        var names = path.Split('.').Select(name => name.Split('[')[0].Trim()).ToList();
        var member = Property(context, names[0]);
        if (member == null)
        {
            return $"{path}: {context.Name} has no public property {names[0]}";
        }

        // The property written back is the path's last, where its type is known along the path.
        foreach (var name in names.Skip(1))
        {
            member = member == null ? null : Property(member.PropertyType, name);
        }

        var mode = arguments.GetValueOrDefault("Mode", "Default");
        var twoWay = mode is "TwoWay" or "OneWayToSource"
                     || mode == "Default" && typeOf(target.Name) is { } type && BaseTypes(type).Any(t => TwoWayByDefault.Contains(t.FullName + "." + property));
        return twoWay && member != null && member.GetSetMethod() == null ? $"{path}: bound both ways ({target.Name.LocalName}.{property}) to a property without a public setter" : null;
    }

    private static PropertyInfo? Property(Type type, string name) =>
        type.GetProperties().Concat(type.IsInterface ? type.GetInterfaces().SelectMany(i => i.GetProperties()) : Enumerable.Empty<PropertyInfo>()).FirstOrDefault(p => p.Name == name);

    /// <summary>The arguments of a {Binding ...} markup extension by name; the path given without a name as "Path".</summary>
    private static Dictionary<string, string> BindingArguments(string markup)
    {
        var body = markup.Trim()[1..^1]["Binding".Length..];
        var parts = new List<string>();
        var (depth, quoted, start) = (0, false, 0);
        for (var i = 0; i < body.Length; i++)
        {
            quoted ^= body[i] == '\'';
            depth += quoted ? 0 : body[i] == '{' ? 1 : body[i] == '}' ? -1 : 0;
            if (!quoted && depth == 0 && body[i] == ',')
            {
                parts.Add(body[start..i]);
                start = i + 1;
            }
        }

        parts.Add(body[start..]);
        var arguments = new Dictionary<string, string>();
        foreach (var part in parts.Select(part => part.Trim()).Where(part => part.Length > 0))
        {
            var equals = part.IndexOf('=');
            var named = equals > 0 && part[..equals].Trim().All(char.IsLetter);
            arguments[named ? part[..equals].Trim() : "Path"] = named ? part[(equals + 1)..].Trim() : part;
        }

        return arguments;
    }

    private static string DeclaringType(MetadataReader reader, EntityHandle handle) => handle.Kind switch
    {
        HandleKind.MethodDefinition => TypeName(reader, reader.GetMethodDefinition((MethodDefinitionHandle)handle).GetDeclaringType()),
        HandleKind.MemberReference when reader.GetMemberReference((MemberReferenceHandle)handle).Parent is { Kind: HandleKind.TypeDefinition or HandleKind.TypeReference } parent
            => TypeName(reader, parent),
        HandleKind.MethodSpecification => DeclaringType(reader, reader.GetMethodSpecification((MethodSpecificationHandle)handle).Method),
        _ => string.Empty,
    };

    private static string MethodName(MetadataReader reader, EntityHandle handle) => handle.Kind switch
    {
        HandleKind.MethodDefinition => reader.GetString(reader.GetMethodDefinition((MethodDefinitionHandle)handle).Name),
        HandleKind.MemberReference => reader.GetString(reader.GetMemberReference((MemberReferenceHandle)handle).Name),
        HandleKind.MethodSpecification => MethodName(reader, reader.GetMethodSpecification((MethodSpecificationHandle)handle).Method),
        _ => string.Empty,
    };
}
