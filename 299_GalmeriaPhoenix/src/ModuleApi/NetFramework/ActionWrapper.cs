/*
 * Adapts a module-API Action to the INewAction and IAction interfaces by forwarding properties and
 * data to the wrapped object. The async IAction members complete synchronously with
 * already-finished tasks. Nested objects such as the data type, fast view, archived actions and
 * copies come back as further wrappers. WrappedAction exposes the underlying Action so that
 * ModuleApiWrapper can save or convert it.
 */
using System;
using System.Linq;
using Himsa.Noah.Modules;
using Action = Himsa.Noah.Modules.Action;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class ActionWrapper : INewAction, IAction
    {
        private readonly Action action;
        private readonly DataTypeWrapper dataTypeWrapper;

        public ActionWrapper(Action action)
        {
            this.action = action;
            // Built once and reused by every DataType read; a null action throws here at
            // construction.
            this.dataTypeWrapper = new DataTypeWrapper(this.action.DataType);
        }

        public Action WrappedAction => action;

        public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<IAction>> GetArchivedActions()
        {
            // Each element of action.Parent is wrapped in a new ActionWrapper, and the list is
            // built eagerly before the task is returned.
            return System.Threading.Tasks.Task.FromResult<System.Collections.Generic.IReadOnlyList<IAction>>(action.Parent.Select(a => new ActionWrapper(a)).ToList());
        }

        public System.Threading.Tasks.Task<IFastView> GetFastView()
        {
            return System.Threading.Tasks.Task.FromResult<IFastView>(new FastViewWrapper(action.GetFastView()));
        }

        public byte[] GetPublicData()
        {
            return action.GetPublicData();
        }

        public byte[] GetPrivateData()
        {
            return action.GetPrivateData();
        }

        /// <summary>
        /// The explicit implementations give IAction callers task-returning versions, while the
        /// public byte[] methods stay synchronous.
        /// </summary>
        System.Threading.Tasks.Task<byte[]> IAction.GetPublicData()
        {
            return System.Threading.Tasks.Task.FromResult(action.GetPublicData());
        }

        System.Threading.Tasks.Task<byte[]> IAction.GetPrivateData()
        {
            return System.Threading.Tasks.Task.FromResult(action.GetPrivateData());
        }

        public DateTime ActionGroup => action.ActionGroup;
        public DateTime CreateDate => action.CreateDate;
        public IDataType DataType => dataTypeWrapper;
        public string Description => action.Description;
        public bool Hidden => action.Hidden;
        public int Id => action.Id;
        public Guid Guid => action.ActionGUID;
        public DateTime LastModifiedDate => action.LastModifiedDate;

        public int ModuleId => action.ModuleId;
        public int[] ReferencedActions => action.ReferencedActions;

        public IAction Copy()
        {
            return new ActionWrapper(action.Copy());
        }

        public void SetFastView(NoahFastViewDataFormat format, byte[] data)
        {
            FastViewDataFormat MapFormat(NoahFastViewDataFormat f)
            {
                var value = (int)f;
                // Only underlying values 0 to 3 map across; a value of 4, for example, throws
                // ArgumentOutOfRangeException before any fast view is set on the action.
                if (value < 0 || value > 3)
                {
                    throw new ArgumentOutOfRangeException($"{nameof(format)}: {format}");
                }

                return (FastViewDataFormat)value;
            }

            var fastView = new FastView
            {
                Data = data,
                Format = MapFormat(format)
            };

            action.SetFastView(fastView);
        }

        public void SetReferencedActions(int[] referencedActions)
        {
            action.ReferencedActions = referencedActions;
        }
    }
}
