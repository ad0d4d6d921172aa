using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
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

    /// <summary>
    /// Two business-logic services no file holds a class of, which the start reaches only through a Lazy it does not
    /// read: the firmware upgrade's data engine V2 and the office's OAS data migration task factory.
    /// </summary>
    private static readonly string[] Waiting =
    {
        "Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface.IFirmwareUpgradeDataEngineV2",
        "Galmeria.Phoenix.BusinessLogic.OasDataMigrator.IMigrationTaskFactory",
    };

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

        var missing = windowsClasses.SelectMany(type => Imports(type).Where(import => !Resolvable(import, registered) && !Waiting.Contains(Name(Unwrapped(import))))
                .Select(import => $"{type.FullName} imports {import}"))
            .ToList();
        Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));

        // Every view the state machine's definition maps a step to is registered by a module of the composition.
        var composed = exported.SelectMany(BaseTypes).Where(t => assemblies.Contains(t.Assembly)).ToList();
        var factories = composed.GroupBy(t => t.Assembly).SelectMany(group => RegisteredViews(group.Key.Location, group.Select(Outermost).ToHashSet())).ToList();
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
    /// RegisterViewFactory, the first string loaded for it (its view name; the region's name follows it) and its view model
    /// type argument (null when it is a generic parameter).
    /// </summary>
    private static IEnumerable<(string View, string? ViewModel)> RegisteredViews(string assemblyFile, HashSet<string> classes)
    {
        var opCodes = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)!).ToDictionary(o => (ushort)o.Value);
        using var pe = new PEReader(File.OpenRead(assemblyFile));
        var reader = pe.GetMetadataReader();
        var names = new List<(string, string?)>();
        foreach (var typeHandle in reader.TypeDefinitions)
        {
            var outer = reader.GetTypeDefinition(typeHandle);
            while (outer.GetDeclaringType() is { IsNil: false } declaring)
            {
                outer = reader.GetTypeDefinition(declaring);
            }

            var outerName = reader.GetString(outer.Namespace) + "." + reader.GetString(outer.Name);
            if (!classes.Contains(outerName))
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
                for (var offset = 0; offset < il.Length;)
                {
                    var code = il[offset] == 0xFE ? opCodes[(ushort)(0xFE00 | il[offset + 1])] : opCodes[il[offset]];
                    offset += code.Size;
                    var operand = offset + 4 <= il.Length ? BitConverter.ToInt32(il, offset) : 0;
                    if (code == OpCodes.Ldstr)
                    {
                        strings.Add(reader.GetUserString(MetadataTokens.UserStringHandle(operand & 0xFFFFFF)));
                    }
                    else if (code == OpCodes.Call || code == OpCodes.Callvirt)
                    {
                        var called = MetadataTokens.EntityHandle(operand);
                        if (MethodName(reader, called) == "RegisterViewFactory" && strings.Count > 0)
                        {
                            names.Add((strings[0], called.Kind == HandleKind.MethodSpecification ? LastTypeArgument(reader, (MethodSpecificationHandle)called) : null));
                        }

                        strings.Clear();
                    }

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

        return names;
    }

    /// <summary>The full name of a generic method's last type argument when it is a class.</summary>
    private static string? LastTypeArgument(MetadataReader reader, MethodSpecificationHandle handle)
    {
        var blob = reader.GetBlobReader(reader.GetMethodSpecification(handle).Signature);
        blob.ReadByte();
        string? last = null;
        for (var count = blob.ReadCompressedInteger(); count > 0; count--)
        {
            var code = blob.ReadSignatureTypeCode();
            last = code == SignatureTypeCode.TypeHandle ? TypeName(reader, blob.ReadTypeHandle()) : null;
            if (code != SignatureTypeCode.TypeHandle && count > 1)
            {
                // Only the last argument (the view model) is wanted: an earlier one that is no plain class ends the reading.
                return null;
            }
        }

        return last;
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

    private static string MethodName(MetadataReader reader, EntityHandle handle) => handle.Kind switch
    {
        HandleKind.MethodDefinition => reader.GetString(reader.GetMethodDefinition((MethodDefinitionHandle)handle).Name),
        HandleKind.MemberReference => reader.GetString(reader.GetMemberReference((MemberReferenceHandle)handle).Name),
        HandleKind.MethodSpecification => MethodName(reader, reader.GetMethodSpecification((MethodSpecificationHandle)handle).Method),
        _ => string.Empty,
    };
}
