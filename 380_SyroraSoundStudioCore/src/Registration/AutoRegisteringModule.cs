/*
 * Scans the assembly of the concrete module, so a subclass such as CoreModule scans its own, and
 * registers with Autofac each concrete class that is not a generic definition and is marked with
 * its own ComponentAttribute. Before that, CanLoad touches the field types of the class and of its
 * public constructors' parameter types; a class whose types fail to load is skipped rather than
 * breaking the build. The attribute then picks the services, the lifetime and whether the
 * container disposes the instance.
 */
using System.Linq;
using System.Reflection;
using Autofac;

namespace Syrora.SoundStudio.Registration
{
    /// <summary>
    /// Registers every class of the module's assembly that carries a <see cref="ComponentAttribute"/>.
    /// </summary>
    public abstract class AutoRegisteringModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            foreach (var type in GetLoadableTypes(GetType().Assembly).Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                try
                {
                    var component = type.GetCustomAttribute<ComponentAttribute>(false);
                    // Because inherit is false, a subclass of a marked class is registered only if
                    // it carries the attribute itself.
                    if (component == null || !CanLoad(type))
                    {
                        continue;
                    }

                    var registration = builder.RegisterType(type);
                    if (component.RegisteredAs.Length > 0)
                    {
                        // Services given here replace the defaults, so the class is then not
                        // resolvable as itself.
                        registration = registration.As(component.RegisteredAs);
                    }
                    else
                    {
                        // With no services given, SchedulerProvider for example becomes resolvable
                        // both as SchedulerProvider and as ISchedulerProvider.
                        registration = registration.AsSelf().AsImplementedInterfaces();
                    }

                    if (component.Lifecycle == Lifecycle.Singleton)
                    {
                        registration = registration.SingleInstance();
                    }
                    else
                    {
                        registration = registration.InstancePerDependency();
                    }

                    if (component.Ownership == Ownership.External)
                    {
                        // The container then never disposes the instance; its user must do so.
                        registration.ExternallyOwned();
                    }
                }
                catch (System.TypeLoadException)
                {
                    // A type this runtime cannot load (a WPF type where WPF is missing) is left out.
                }
            }
        }

        private static System.Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // Types that failed to load come back as null in this array and are dropped, so
                // the rest of the assembly is still scanned.
                return exception.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// Whether the types of the class's fields, and of the fields of its constructors' parameters, can be loaded
        /// here (WPF types cannot where WPF is missing).
        /// </summary>
        private static bool CanLoad(System.Type type)
        {
            try
            {
                LoadFieldTypes(type);
                foreach (var constructor in type.GetConstructors())
                {
                    foreach (var parameter in constructor.GetParameters())
                    {
                        LoadFieldTypes(parameter.ParameterType);
                    }
                }

                return true;
            }
            catch (System.Exception exception) when (exception is System.TypeLoadException || exception is System.IO.FileNotFoundException)
            {
                return false;
            }
        }

        private static void LoadFieldTypes(System.Type type)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Reading FieldType makes the runtime resolve the field's type. That throws the
                // exceptions CanLoad catches when the type cannot be loaded; the value itself is
                // not needed.
                var fieldType = field.FieldType;
            }
        }
    }
}
