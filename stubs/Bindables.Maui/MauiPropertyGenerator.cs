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

            context.RegisterSourceOutput(fields.Collect(), Generate);
        }

        private static FieldInfo Describe(GeneratorAttributeSyntaxContext ctx)
        {
            var field = (IFieldSymbol)ctx.TargetSymbol;
            var attribute = ctx.Attributes[0];
            if (attribute.ConstructorArguments.Length != 1 || !(attribute.ConstructorArguments[0].Value is ITypeSymbol propertyType))
                return null;

            var name = field.Name.EndsWith("Property") ? field.Name.Substring(0, field.Name.Length - "Property".Length) : field.Name;
            var info = new FieldInfo
            {
                FieldName = field.Name,
                PropertyName = name,
                PropertyType = propertyType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat.WithMiscellaneousOptions(
                    SymbolDisplayMiscellaneousOptions.IncludeNullableReferenceTypeModifier | SymbolDisplayMiscellaneousOptions.UseSpecialTypes)),
                Type = field.ContainingType,
                PropertyExists = field.ContainingType.GetMembers(name).Any(),
                HasStaticConstructor = field.ContainingType.StaticConstructors.Any(c => !c.IsImplicitlyDeclared),
                Usings = string.Join("\n", ctx.TargetNode.SyntaxTree.GetCompilationUnitRoot().Usings.Select(u => u.ToString()))
            };

            foreach (var argument in attribute.NamedArguments)
            {
                switch (argument.Key)
                {
                    case "OnPropertyChanged":
                        info.OnPropertyChanged = argument.Value.Value as string;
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
                        : $"static (bindable, _, newValue) => (({self})bindable).{f.OnPropertyChanged}(({f.PropertyType})newValue!)";
                    text.AppendLine($"        {f.FieldName} = global::Microsoft.Maui.Controls.BindableProperty.Create(\"{f.PropertyName}\", typeof({f.PropertyType}), typeof({self}), {defaultValue}, {mode}, propertyChanged: {changed});");
                }

                text.AppendLine("    }");
                foreach (var f in items)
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
