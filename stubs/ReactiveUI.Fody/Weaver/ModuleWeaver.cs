// Stand-in for the ReactiveUI.Fody weaver (not served): makes [Reactive] auto-properties raise change
// notifications through RaiseAndSetIfChanged, and makes [ObservableAsProperty] properties read the
// ObservableAsPropertyHelper that ToPropertyEx stores in the "$" + name field this weaver adds.
using System;
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody
{
    public sealed class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        private const string ObservableAsPropertyAttributeName = "ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute";

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
            yield return "netstandard";
            yield return "mscorlib";
            yield return "System.Runtime";
        }

        public override bool ShouldCleanReference => false;

        public override void Execute()
        {
            MethodReference raiseAndSetIfChanged = null;
            TypeReference helperType = null;
            MethodReference helperValueGetter = null;

            foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass).ToList())
            {
                foreach (var property in type.Properties.ToList())
                {
                    if (HasAttribute(property, ReactiveAttributeName))
                    {
                        raiseAndSetIfChanged ??= ModuleDefinition.ImportReference(
                            FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods.Single(m =>
                                m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));
                        WeaveReactive(type, property, raiseAndSetIfChanged);
                    }
                    else if (HasAttribute(property, ObservableAsPropertyAttributeName))
                    {
                        if (helperType == null)
                        {
                            var helperDefinition = FindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1");
                            helperType = ModuleDefinition.ImportReference(helperDefinition);
                            helperValueGetter = ModuleDefinition.ImportReference(helperDefinition.Properties.Single(p => p.Name == "Value").GetMethod);
                        }

                        WeaveObservableAsProperty(type, property, helperType, helperValueGetter);
                    }
                }
            }
        }

        private static bool HasAttribute(PropertyDefinition property, string attributeName) =>
            property.CustomAttributes.Any(a => a.AttributeType.FullName == attributeName);

        private static TypeReference SelfReference(TypeDefinition type) =>
            type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.Cast<TypeReference>().ToArray()) : type;

        private static FieldReference FieldOfSelf(TypeDefinition type, FieldDefinition field) =>
            type.HasGenericParameters ? new FieldReference(field.Name, field.FieldType, SelfReference(type)) : field;

        private void WeaveReactive(TypeDefinition type, PropertyDefinition property, MethodReference raiseAndSetIfChanged)
        {
            var backingField = type.Fields.SingleOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
            if (backingField == null || property.SetMethod == null)
                throw new WeavingException($"[Reactive] needs an auto-property with a setter: {type.FullName}.{property.Name}");

            var method = new GenericInstanceMethod(raiseAndSetIfChanged);
            method.GenericArguments.Add(SelfReference(type));
            method.GenericArguments.Add(property.PropertyType);

            var body = property.SetMethod.Body;
            body.Instructions.Clear();
            body.Variables.Clear();
            body.ExceptionHandlers.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, FieldOfSelf(type, backingField));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, method);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }

        private void WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property, TypeReference helperType, MethodReference helperValueGetter)
        {
            if (property.GetMethod == null)
                throw new WeavingException($"[ObservableAsProperty] needs a getter: {type.FullName}.{property.Name}");

            var fieldType = helperType.MakeGenericInstanceType(property.PropertyType);
            var helperField = new FieldDefinition("$" + property.Name, FieldAttributes.Private, fieldType);
            type.Fields.Add(helperField);
            var fieldReference = FieldOfSelf(type, helperField);

            var valueGetter = new MethodReference(helperValueGetter.Name, helperValueGetter.ReturnType, fieldType)
            {
                HasThis = true
            };

            var body = property.GetMethod.Body;
            body.Instructions.Clear();
            body.Variables.Clear();
            body.ExceptionHandlers.Clear();
            body.InitLocals = true;
            var defaultValue = new VariableDefinition(property.PropertyType);
            body.Variables.Add(defaultValue);
            var il = body.GetILProcessor();
            var returnDefault = il.Create(OpCodes.Ldloca, defaultValue);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, fieldReference);
            il.Emit(OpCodes.Brfalse, returnDefault);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, fieldReference);
            il.Emit(OpCodes.Callvirt, valueGetter);
            il.Emit(OpCodes.Ret);
            il.Append(returnDefault);
            il.Emit(OpCodes.Initobj, property.PropertyType);
            il.Emit(OpCodes.Ldloc, defaultValue);
            il.Emit(OpCodes.Ret);
        }
    }
}
