/*
 * Identifies action content held in RAM by an integer action key. The constructor fixes the kind,
 * and ordering against another locator of this class compares only action keys.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class ActionContentRamLocator : Locator
    {
       
        public ActionContentRamLocator()
        {
            Kind = LocatorType.ActionRam;
        }
      

        /// <summary>
        /// Any object of another type, null included, fails the pattern and returns 1.
        /// </summary>
        protected override int Compare(object other)
        {
            if (other is not ActionContentRamLocator actionContentRamLocator)
            {
                return 1;
            }
            return ActionKey.CompareTo(actionContentRamLocator.ActionKey);
        }

        public override string ToString() => $"{Kind}, actionKey: {ActionKey}";

        public int ActionKey { get; set; }
    }
}
