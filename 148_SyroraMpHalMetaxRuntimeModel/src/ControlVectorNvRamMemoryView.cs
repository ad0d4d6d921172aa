using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// This class represents a view on the <see cref="IControlVector"/>. 
    /// </summary>   
    public class ControlVectorNvRamMemoryView : ILogicalControlVectorMemoryView
    {
        /// <summary>
        /// The variable objects belonging to the view.
        /// </summary>
        private readonly IInternalMemoryMapContainer memoryMapContainer;

        /// <summary>
        /// The control vector for the view.
        /// </summary>
        private readonly ControlVector controlVector;

        /// <summary>
        /// Gets the <see cref="IControlVector"/> source.
        /// </summary>
        public IControlVector ControlVector => controlVector;

        /// <summary>
        /// The container holds the variables; the control vector limits what this view sees.
        /// </summary>
        internal ControlVectorNvRamMemoryView(IInternalMemoryMapContainer memoryMapContainer, ControlVector controlVector)
        {
            this.memoryMapContainer = memoryMapContainer;
            this.controlVector = controlVector;
        }

        /// <summary>
        /// Selects a variable from this view
        /// </summary>
        /// <param name="path">The Path must specify the whole path to the variable e.g
        /// VOLUME.STREAMING.SIDETONE.GAIN.1.EXPANDER.COMPLEX.LEVEL_IN.RE
        /// </param>
        /// <returns>The selected variable.</returns>
        public IVariable SelectVariable(string path)
        {
            // The control vector is passed on so the lookup is resolved within this control
            // vector.
            var variable = this.memoryMapContainer.SelectVariable(path, controlVector);
            ValidateVariable(path, variable);
            return variable;
        }

        /// <summary>
        /// Attempts to select a variable from this view.
        /// </summary>
        /// <param name="path">The Path must specify the whole path to the variable e.g
        /// VOLUME.STREAMING.SIDETONE.GAIN.1.EXPANDER.COMPLEX.LEVEL_IN.RE</param>
        /// <param name="variable">The selected variable or null if the variable could not be selected.</param>
        /// <returns>Returns true if the variable could be selected; otherwise false.</returns>
        public bool TrySelectVariable(string path, out IVariable variable)
        {
            // A variable that is found but lies in another scope throws
            // ArgumentOutOfRangeException here instead of returning false.
            if (memoryMapContainer.TrySelectVariable(path, controlVector, out var internalVariable))
            {
                ValidateVariable(path, internalVariable);
                variable = internalVariable;
                return true;
            }

            variable = null;
            return false;
        }

        /// <summary>
        /// Gets the enumerator for the variables of this memory view.
        /// </summary>
        /// <returns>An enumerator to iterate over the Variables.</returns>
        public IEnumerator<IVariable> GetEnumerator()
        {
            // Only the items of this control vector are listed, not the whole scope.
            return memoryMapContainer.GetItems(controlVector).GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator for the variables of this memory view.
        /// </summary>
        /// <returns>An enumerator to iterate over the Variables.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Checks that the variable given by path belongs to this view.
        /// </summary>
        /// <param name="path">The path given by the user to select variable.</param>
        /// <param name="variable">The variable selected by the path</param>
        private void ValidateVariable(string path, IInternalVariable variable)
        {
            // Scope is compared against the control vector's scope; a path that resolves into
            // another scope is rejected.
            if (variable.Definition.Scope != this.controlVector.Scope)
            {
                throw new ArgumentOutOfRangeException(
                    "path",
                    string.Format(CultureInfo.CurrentCulture, "The variable identified by path '{0}', does not belong to the scope '{1}'", path, this.controlVector.Scope));
            }
        }
    }
}
