/*
 * Ties an integer value and a content type to a Region prototype, taking its key from that
 * prototype, and lazily builds a locator for it: only the effect and system effect categories get
 * one, and every other category yields null.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel {
    internal class RegionInstance : Node, ISopiLocatorProvider {
        /// <summary>
        /// Built once on the first GetLocator call and then cached, so later changes to Category or
        /// Prototype do not change the returned locator.
        /// </summary>
        readonly Lazy<Locator> locator;

        public override int? Key {
            get => RegionReference?.Key;
        }
        
        public int Value {
            get;
            private set;
        }
        
        public RegionContentType RegionType {
            get;
            private set;
        }
        
        public ScopeTypes Scope {
            get;
            set;
        }

        public Region RegionReference {
            get {
                if (Prototype is not Region varDef) {
                    throw new InvalidOperationException("Region reference does not exists");
                }
                return varDef;
            }
        }

        public Locator GetLocator() {
            return locator.Value;
        }

        public RegionInstance(int value, RegionContentType regionType) {
            Value = value;
            RegionType = regionType;
            locator = new Lazy<Locator>(BuildLocator);
        }

        Locator BuildLocator() {
            return Category switch {
                Category.Effect or
                Category.SystemEffect => new EffectContentNvramLocator { EffectKey = Key.Value, StateKey = Value },
                _ => null
            };
        }
    }
}
