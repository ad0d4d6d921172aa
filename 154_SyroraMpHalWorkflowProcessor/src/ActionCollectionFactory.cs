/*
 * Builds one ActionCollection per hardware model from the XML that IActionModelProvider returns.
 * The action interface yields the action definitions and their parameter specifications, and the
 * bindings yield the action functions. Each action's workflow XML is fetched and parsed only when
 * that action's workflow is first read. Built collections are kept in a static cache shared by
 * every factory instance, so the parsing cost is paid once per key rather than per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;
using Syrora.MpHal.WorkflowProcessor.Uda;
using Syrora.MpHal.WorkflowProcessor.Xml;

namespace Syrora.MpHal.WorkflowProcessor;

internal class ActionCollectionFactory : IActionCollectionFactory
{
    /// <summary>
    /// Static, so all factory instances share one cache; keys are compared with
    /// HardwarePlatformKeyComparer, so different property dictionaries that it treats as equal
    /// resolve to the same collection.
    /// </summary>
    private static readonly ConcurrentCache<IReadOnlyDictionary<string, object>, ActionCollection> CollectionCaches = new ConcurrentCache<IReadOnlyDictionary<string, object>, ActionCollection>(10, new HardwarePlatformKeyComparer());

    private readonly IActionModelProvider actionModelProvider;

    public ActionCollectionFactory(IActionModelProvider actionModelProvider, ILoggerProvider loggerProvider)
    {
        this.actionModelProvider = actionModelProvider;
    }

    public IActionCollection GetOrCreate(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return CollectionCaches.GetValue(hiidProperties, (props) =>
        {
            // Any failure while reading the interface or the bindings is wrapped in
            // WorkflowParseException; failures inside a single workflow are deferred and do not
            // reach this catch.
            try
            {
                List<ActionDefinition> actionDefinitions = this.ParseActionDefinitions(hiidProperties);

                XElement actionBindings = this.actionModelProvider.GetActionBindings(hiidProperties);
                ActionsBindingsXml actionsBindings = Deserialize<ActionsBindingsXml>(actionBindings);

                // The bindings are parsed eagerly, unlike workflows, so a bad function entry fails
                // the whole collection.
                IList<ActionFunctionDefinition> actionFunctionDefinitions = ParseActionFunctions(actionsBindings, hiidProperties);

                ActionCollection actionsCollection = new ActionCollection(actionDefinitions, actionFunctionDefinitions);

                return actionsCollection;
            }
            catch (Exception ex)
            {
                throw new WorkflowParseException("Unable to initialize parsing of workflows.", ex);
            }
        });
    }

    private List<ActionDefinition> ParseActionDefinitions(IReadOnlyDictionary<string, object> hiidProperties)
    {
        XElement actionsInterface = this.actionModelProvider.GetActionInterface(hiidProperties);
        ActionsInterfaceXml actionsInterfaceXml = Deserialize<ActionsInterfaceXml>(actionsInterface);
        // One VariablesCollection is shared by all action parameter specifications from this
        // interface; the bindings use a separate one.
        var sharedVariablesCollection = new VariablesCollection();

        return actionsInterfaceXml.Actions.Select((action) =>
        {
            try
            {
                // The lambda does not run here; it runs on the first read of
                // WorkflowBaseDefinition, so one broken workflow fails only that action.
                return new ActionDefinition(action, sharedVariablesCollection, () =>
                {
                    try
                    {
                        XElement actionWorkflow = actionModelProvider.GetActionWorkflow(hiidProperties, action.Name);
                        var udasWorkflowBuilder = new UdaWorkflowBuilderFactory();
                        WorkflowXmlRoot workflowXmlRoot = Deserialize<WorkflowXmlRoot>(actionWorkflow);
                        var udaSerializer = new UdaSerializer<IUdaWorkflow>(udasWorkflowBuilder);
                        return udaSerializer.Deserialize(workflowXmlRoot);
                    }
                    catch (Exception ex)
                    {
                        // The action name is added to the message, so the failing workflow can be
                        // identified from the stored exception.
                        throw new WorkflowParseException("Unable to initialize parsing of the workflow: " + action.Name + ".", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                // If building the definition itself fails, for example on a bad parameter
                // specification, a placeholder with no inputs or outputs keeps the action listed,
                // and its workflow throws NotSupportedException carrying the original exception.
                var dummyActionWorkflowXml = new ActionXml
                {
                    Name = action.Name,
                    Inputs = new System.Collections.ObjectModel.Collection<ParameterXml>(),
                    Outputs = new System.Collections.ObjectModel.Collection<ParameterXml>()
                };

                return new ActionDefinition(dummyActionWorkflowXml, sharedVariablesCollection, () => throw new NotSupportedException("The workflow: " + dummyActionWorkflowXml.Name + " was not found or failed parsing.", ex));
            }
        }).ToList();
    }

    private static IList<ActionFunctionDefinition> ParseActionFunctions(ActionsBindingsXml actionsBindings, IReadOnlyDictionary<string, object> hiidProperties)
    {
        var sharedVariablesCollection = new VariablesCollection();

        // Each function entry becomes a definition that carries the model properties it was built
        // for.
        return actionsBindings.Functions.Select((function) => new ActionFunctionDefinition(hiidProperties, function, sharedVariablesCollection)).ToList();
    }

    /// <summary>
    /// Creates a new XmlSerializer on each call and reads the element through CreateReader.
    /// </summary>
    private static T Deserialize<T>(XElement element)
    {
        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
        return (T)xmlSerializer.Deserialize(element.CreateReader());
    }
}
