/*
 * Displayable item with a label, a description, and graphic and marker keys.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IUIDataItem
    {
        object Description { get; }

        string Label { get; }

        string GraphicKey { get; }

        string MarkerKey { get; }

        void Cleanup();

        void Refresh();

        /// <summary>
        /// Resolvers can be set together here or one at a time through the two methods below.
        /// </summary>
        void SetResourceDelegates(Func<string> labelResolver, Func<object> descriptionResolver);

        void SetResourceLabelDelegate(Func<string> labelResolver);

        void SetResourceDescriptionDelegate(Func<object> descriptionResolver);
    }
}
