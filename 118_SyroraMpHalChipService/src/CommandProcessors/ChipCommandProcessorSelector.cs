using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// Gets the appropriate command processor for a specific command.
    /// </summary>
    internal class ChipCommandProcessorSelector : IChipCommandProcessorSelector
    {
        /// <summary>
        /// Map for optimized lookup of a control command processor.
        /// </summary>
        private readonly Lazy<Dictionary<Type, ControlChipCommandProcessor>> controlProcessorMap;

        /// <summary>
        /// Map for optimized lookup of an operation command processor.
        /// </summary>
        private readonly Lazy<Dictionary<Type, OperationChipCommandProcessor>> operationProcessorMap;

        /// <summary>
        /// Map for optimized lookup of an interactive command processor.
        /// </summary>
        private readonly Lazy<Dictionary<Type, InteractiveChipCommandProcessor>> interactiveProcessorMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipCommandProcessorSelector"/> class.
        /// </summary>
        /// <param name="controlProcessors">The control processors.</param>
        /// <param name="operationProcessors">The operation processors.</param>
        /// <param name="interactiveProcessors">The interactive processors.</param>
        public ChipCommandProcessorSelector(
            Lazy<ControlChipCommandProcessor>[] controlProcessors,
            Lazy<OperationChipCommandProcessor>[] operationProcessors,
            Lazy<InteractiveChipCommandProcessor>[] interactiveProcessors)
        {
            // The interactive processors are not checked here; a null array only fails the first
            // time the interactive map is built.
            ArgumentNullException.ThrowIfNull(controlProcessors, "controlProcessors");
            ArgumentNullException.ThrowIfNull(operationProcessors, "operationProcessors");

            // The maps are built lazily on first lookup, so every processor's Value is created at
            // that point. Two processors that report the same command type make ToDictionary throw
            // on that first lookup, not at construction.
            this.controlProcessorMap = new Lazy<Dictionary<Type, ControlChipCommandProcessor>>(
                () => controlProcessors.ToDictionary(p => p.Value.ChipCommandType, p => p.Value));

            this.operationProcessorMap = new Lazy<Dictionary<Type, OperationChipCommandProcessor>>(
                () => operationProcessors.ToDictionary(p => p.Value.ChipCommandType, p => p.Value));

            this.interactiveProcessorMap = new Lazy<Dictionary<Type, InteractiveChipCommandProcessor>>(
                () => interactiveProcessors.ToDictionary(p => p.Value.ChipCommandType, p => p.Value));
        }

        /// <inheritdoc/>
        public ControlChipCommandProcessor GetControlProcessor(ChipCommand chipCommand)
        {
            return GetProcessor(this.controlProcessorMap.Value, chipCommand);
        }

        /// <inheritdoc/>
        public OperationChipCommandProcessor GetOperationProcessor(ChipCommand chipCommand)
        {
            return GetProcessor(this.operationProcessorMap.Value, chipCommand);
        }

        /// <inheritdoc/>
        public InteractiveChipCommandProcessor GetInteractiveProcessor(ChipCommand chipCommand)
        {
            return GetProcessor(this.interactiveProcessorMap.Value, chipCommand);
        }

        /// <summary>
        /// Gets the appropriate command processor.
        /// </summary>
        /// <typeparam name="TChipCommandProcessor">The type of the chip command processor.</typeparam>
        /// <param name="map">The map.</param>
        /// <param name="chipCommand">The chip command.</param>
        /// <returns>TChipCommandProcessor.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="chipCommand"/> was null.</exception>
        /// <exception cref="InvalidOperationException">The map did not contain a processor for <paramref name="chipCommand"/>.</exception>
        private static TChipCommandProcessor GetProcessor<TChipCommandProcessor>(
            Dictionary<Type, TChipCommandProcessor> map, ChipCommand chipCommand)
            where TChipCommandProcessor : IChipCommandProcessor
        {
            // The lookup uses the exact runtime type, so a command derived from a registered type
            // finds no processor and throws.
            ArgumentNullException.ThrowIfNull(chipCommand, "chipCommand");

            if (map.TryGetValue(chipCommand.GetType(), out TChipCommandProcessor processor))
            {
                return processor;
            }

            throw new InvalidOperationException(
                "Could not find ChipCommand of type " + chipCommand.GetType());
        }
    }
}
