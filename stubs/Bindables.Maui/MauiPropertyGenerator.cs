// Stand-in for the Bindables.Maui source generator (not served): for every static readonly BindableProperty
// field marked [BindableProperty(typeof(T), ...)] it creates the bindable property in the type's static
// constructor and the CLR property that reads and writes it.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Bindables.Maui
{
    [Generator(LanguageNames.CSharp)]
    public sealed class MauiPropertyGenerator : IIncrementalGenerator
    {
        private const string AttributeSource = @"#nullable enable
using System;
using Microsoft.Maui.Controls;

namespace Bindables.Maui
{
    /// <summary>The attributed static BindableProperty field gets its bindable property and CLR property generated.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class BindablePropertyAttribute : Attribute
    {
        public BindablePropertyAttribute(Type propertyType) { PropertyType = propertyType; }

        public Type PropertyType { get; }

        /// <summary>Instance method invoked with the new value when the property changes.</summary>
        public string? OnPropertyChanged { get; set; }

        /// <summary>Name of the static field or constant holding the default value.</summary>
        public string? DefaultValueField { get; set; }

        public BindingMode BindingMode { get; set; }
    }

    /// <summary>The attributed static BindableProperty field gets an attached property with static Get/Set methods generated.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class AttachedPropertyAttribute : Attribute
    {
        public AttachedPropertyAttribute(Type propertyType) { PropertyType = propertyType; }

        public Type PropertyType { get; }

        /// <summary>Static method (bindable, oldValue, newValue) invoked when the property changes.</summary>
        public string? OnPropertyChanged { get; set; }

        /// <summary>Name of the static field or constant holding the default value.</summary>
        public string? DefaultValueField { get; set; }

        public BindingMode BindingMode { get; set; }
    }
}
";

        private sealed class FieldInfo
        {
            public string FieldName;
            public string PropertyName;
            public string PropertyType;
            public string OnPropertyChanged;
            public string DefaultValueField;
            public string BindingMode;
            public bool PropertyExists;
            public bool IsAttached;
            public bool IsKey;
            public string KeyAccessibility;
            public bool StaticChangedHandler;
            public bool HasStaticConstructor;
            public INamedTypeSymbol Type;
            public string Usings;
        }

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            context.RegisterPostInitializationOutput(c => c.AddSource("BindablePropertyAttribute.g.cs", AttributeSource));

            var fields = context.SyntaxProvider.ForAttributeWithMetadataName(
                "Bindables.Maui.BindablePropertyAttribute",
                (node, _) => node is VariableDeclaratorSyntax,
                (ctx, _) => Describe(ctx)).Where(f => f != null);

            var attached = context.SyntaxProvider.ForAttributeWithMetadataName(
                "Bindables.Maui.AttachedPropertyAttribute",
                (node, _) => node is VariableDeclaratorSyntax,
                (ctx, _) => Describe(ctx)).Where(f => f != null);

            context.RegisterSourceOutput(fields.Collect().Combine(attached.Collect()), (c, all) => Generate(c, all.Left.AddRange(all.Right)));
        }

        private static FieldInfo Describe(GeneratorAttributeSyntaxContext ctx)
        {
            var field = (IFieldSymbol)ctx.TargetSymbol;
            var attribute = ctx.Attributes[0];
            if (attribute.ConstructorArguments.Length != 1 || !(attribute.ConstructorArguments[0].Value is ITypeSymbol propertyType))
                return null;

            var isKey = field.Type.Name == "BindablePropertyKey";
            var name = isKey && field.Name.EndsWith("PropertyKey") ? field.Name.Substring(0, field.Name.Length - "PropertyKey".Length)
                : field.Name.EndsWith("Property") ? field.Name.Substring(0, field.Name.Length - "Property".Length) : field.Name;
            var info = new FieldInfo
            {
                FieldName = field.Name,
                PropertyName = name,
                PropertyType = propertyType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat.WithMiscellaneousOptions(
                    SymbolDisplayMiscellaneousOptions.IncludeNullableReferenceTypeModifier | SymbolDisplayMiscellaneousOptions.UseSpecialTypes)),
                Type = field.ContainingType,
                IsAttached = attribute.AttributeClass?.Name == "AttachedPropertyAttribute",
                IsKey = isKey,
                KeyAccessibility = field.DeclaredAccessibility == Accessibility.Private ? "private" : field.DeclaredAccessibility == Accessibility.Protected ? "protected" : "internal",
                PropertyExists = attribute.AttributeClass?.Name == "AttachedPropertyAttribute"
                    ? field.ContainingType.GetMembers("Get" + name).Any()
                    : field.ContainingType.GetMembers(name).Any(),
                HasStaticConstructor = field.ContainingType.StaticConstructors.Any(c => !c.IsImplicitlyDeclared),
                Usings = string.Join("\n", ctx.TargetNode.SyntaxTree.GetCompilationUnitRoot().Usings.Select(u => u.ToString()))
            };

            foreach (var argument in attribute.NamedArguments)
            {
                switch (argument.Key)
                {
                    case "OnPropertyChanged":
                        info.OnPropertyChanged = argument.Value.Value as string;
                        info.StaticChangedHandler = field.ContainingType.GetMembers(info.OnPropertyChanged ?? "")
                            .OfType<IMethodSymbol>().Any(m => m.IsStatic && m.Parameters.Length == 3);
                        break;
                    case "DefaultValueField":
                        info.DefaultValueField = argument.Value.Value as string;
                        break;
                    case "BindingMode":
                        info.BindingMode = "(global::Microsoft.Maui.Controls.BindingMode)" + argument.Value.Value;
                        break;
                }
            }

            return info;
        }

        private static void Generate(SourceProductionContext context, ImmutableArray<FieldInfo> fields)
        {
            foreach (var group in fields.GroupBy(f => f.Type, SymbolEqualityComparer.Default))
            {
                var type = (INamedTypeSymbol)group.Key;
                var items = group.Where(f => !f.PropertyExists).ToList();
                if (items.Count == 0)
                    continue;
                if (items[0].HasStaticConstructor)
                {
                    context.ReportDiagnostic(Diagnostic.Create(new DiagnosticDescriptor("BND001", "Static constructor",
                        "{0} has its own static constructor; its bindable properties are not generated", "Bindables", DiagnosticSeverity.Warning, true),
                        type.Locations.FirstOrDefault(), type.Name));
                    continue;
                }

                var self = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                var text = new StringBuilder();
                text.AppendLine("// <auto-generated/> Bindables.Maui stand-in");
                text.AppendLine("#nullable enable");
                text.AppendLine("#pragma warning disable");
                text.AppendLine(items[0].Usings);
                var containers = new List<INamedTypeSymbol>();
                for (var t = type; t != null; t = t.ContainingType)
                    containers.Insert(0, t);
                if (!type.ContainingNamespace.IsGlobalNamespace)
                    text.AppendLine($"namespace {type.ContainingNamespace.ToDisplayString()}\n{{");
                foreach (var container in containers)
                {
                    var typeParameters = container.TypeParameters.Length > 0 ? "<" + string.Join(", ", container.TypeParameters.Select(p => p.Name)) + ">" : "";
                    var keyword = container.IsRecord ? "record" : container.TypeKind == TypeKind.Struct ? "struct" : "class";
                    text.AppendLine($"partial {keyword} {container.Name}{typeParameters}\n{{");
                }

                text.AppendLine($"    static {type.Name}()\n    {{");
                foreach (var f in items)
                {
                    var defaultValue = string.IsNullOrEmpty(f.DefaultValueField) ? "null" : f.DefaultValueField;
                    var mode = f.BindingMode ?? "global::Microsoft.Maui.Controls.BindingMode.OneWay";
                    var changed = string.IsNullOrEmpty(f.OnPropertyChanged)
                        ? "null"
                        : f.StaticChangedHandler ? $"(bindable, oldValue, newValue) => {f.OnPropertyChanged}(bindable, oldValue, newValue)"
                        : $"static (bindable, _, newValue) => (({self})bindable).{f.OnPropertyChanged}(({f.PropertyType})newValue!)";
                    if (f.IsKey)
                    {
                        text.AppendLine($"        {f.FieldName} = global::Microsoft.Maui.Controls.BindableProperty.CreateReadOnly(\"{f.PropertyName}\", typeof({f.PropertyType}), typeof({self}), {(string.IsNullOrEmpty(f.DefaultValueField) ? $"default({f.PropertyType})" : f.DefaultValueField)}, {mode}, propertyChanged: {changed});");
                        text.AppendLine($"        {f.PropertyName}Property = {f.FieldName}.BindableProperty;");
                        continue;
                    }
                    text.AppendLine($"        {f.FieldName} = global::Microsoft.Maui.Controls.BindableProperty.{(f.IsAttached ? "CreateAttached" : "Create")}(\"{f.PropertyName}\", typeof({f.PropertyType}), typeof({self}), {defaultValue}, {mode}, propertyChanged: {changed});");
                }

                text.AppendLine("    }");
                foreach (var f in items.Where(i => i.IsAttached))
                {
                    text.AppendLine($"\n    public static {f.PropertyType} Get{f.PropertyName}(global::Microsoft.Maui.Controls.BindableObject bindable) => ({f.PropertyType})bindable.GetValue({f.FieldName})!;");
                    text.AppendLine($"\n    public static void Set{f.PropertyName}(global::Microsoft.Maui.Controls.BindableObject bindable, {f.PropertyType} value) => bindable.SetValue({f.FieldName}, value);");
                }
                foreach (var f in items.Where(i => i.IsKey))
                {
                    text.AppendLine($"\n    public static readonly global::Microsoft.Maui.Controls.BindableProperty {f.PropertyName}Property;");
                    text.AppendLine($"\n    public {f.PropertyType} {f.PropertyName}\n    {{\n        get => ({f.PropertyType})GetValue({f.PropertyName}Property)!;\n        {f.KeyAccessibility} set => SetValue({f.FieldName}, value);\n    }}");
                }
                foreach (var f in items.Where(i => !i.IsAttached && !i.IsKey))
                {
                    text.AppendLine($"\n    public {f.PropertyType} {f.PropertyName}\n    {{\n        get => ({f.PropertyType})GetValue({f.FieldName})!;\n        set => SetValue({f.FieldName}, value);\n    }}");
                }

                foreach (var _ in containers)
                    text.AppendLine("}");
                if (!type.ContainingNamespace.IsGlobalNamespace)
                    text.AppendLine("}");

                context.AddSource($"{self.Replace("global::", "").Replace('<', '_').Replace('>', '_')}.Bindables.g.cs", text.ToString());
            }
        }
    }
}
