/*
 * Three core dump node types share one pattern. Each builds its locator lazily on the first
 * GetLocator call, from its Category and Key. Only one matching Category per type produces a
 * locator; any other category gives null. The result is cached, so Category must be set before
 * GetLocator is first called.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using DefinitionParsers;

    /// <summary>
    /// Tree node for core dump data that supplies a CoreDumpDataLocator when categorised as a data
    /// instance pack.
    /// </summary>
    internal class CoreDumpDataInstance : Node, ISopiLocatorProvider
    {
        private readonly Lazy<Locator> locator;

        public CoreDumpDataInstance()
        {
            this.locator =
                new Lazy<Locator>(BuildLocator);
        }

        public Locator GetLocator()
        {
            return this.locator.Value;
        }

        private Locator BuildLocator()
        {
            switch (this.Category)
            {
                case Category.CoreDumpDataInstancePack:
                    // Key.Value throws if the node has no key.
                    return new CoreDumpDataLocator { CoreDumpDataKey = this.Key.Value };
                
                default:
                    // Nodes of any other category have no locator.
                    return null;
            }
        }
    }

    /// <summary>
    /// CoreDumpDefinition Implementation.
    /// </summary>
    internal class CoreDumpMetaInstance : Node, ISopiLocatorProvider
    {
        private readonly Lazy<Locator> locator;

        public CoreDumpMetaInstance()
        {
            this.locator =
                new Lazy<Locator>(BuildLocator);
        }

        public Locator GetLocator()
        {
            return this.locator.Value;
        }

        private Locator BuildLocator()
        {
            switch (this.Category)
            {
                case Category.CoreDumpMetaInstancePack:
                    // Key.Value throws for a keyless node of this category.
                    return new CoreDumpMetaLocator { CoreDumpMetaKey = this.Key.Value };
                
                default:
                    // Any category other than CoreDumpMetaInstancePack yields null.
                    return null;
            }
        }
    }

    /// <summary>
    /// CoreDumpMetaDataDefinition Implementation.
    /// </summary>
    internal class CoreDumpMetaDataInstance : Node, ISopiLocatorProvider
    {
        private readonly Lazy<Locator> locator;

        public CoreDumpMetaDataInstance()
        {
            this.locator =
                new Lazy<Locator>(BuildLocator);
        }

        public Locator GetLocator()
        {
            return this.locator.Value;
        }

        private Locator BuildLocator()
        {
            switch (this.Category)
            {
                case Category.CoreDumpMetaDataInstancePack:
                    // Throws if Key is null.
                    return new CoreDumpMetaDataLocator { CoreDumpMetaDataKey = this.Key.Value };
                
                default:
                    // Other categories yield null.
                    return null;
            }
        }
    }
}
