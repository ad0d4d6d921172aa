/*
 * Routes every call on the IRemSystemManager interface through the injected action queue before it
 * reaches the implementation registered under the instance name "RemSystemManagerImplementation".
 * The composition container exports this wrapper as the singleton IRemSystemManager, so callers
 * resolving that interface get this class rather than the implementation. Each method wraps its
 * call in a delegate and queues it as a priority item keyed by the REM session id, labelled with
 * the interface member name. Methods without a return value only queue an action; methods that
 * return data queue a function and hand back its Result.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    /// <summary>
    /// Wraps the RemSystemManager to ensure thread safety. Every call is added to the Session's Action Queue. 
    /// </summary>
    [Export(typeof(IRemSystemManager), IsSingleton = true)]
    internal class RemSystemManagerWrapper : IRemSystemManager
    {
        /// <summary>
        /// Implementation that does the real work; this class calls it only from inside delegates
        /// handed to the action queue.
        /// </summary>
        private readonly IRemSystemManager remManager;
        /// <summary>
        /// Queue that every delegate in this class goes through, always via its priority entry
        /// points and with the caller's remSessionId as the key.
        /// </summary>
        private readonly IActionQueue actionQueue;

        /// <summary>
        /// The Instance attribute on the second parameter selects the named implementation, so the
        /// container does not inject this wrapper into itself.
        /// </summary>
        [ImportingConstructor]
        public RemSystemManagerWrapper(IActionQueue actionQueue,
                                       [Instance("RemSystemManagerImplementation")] IRemSystemManager remManager)
        {
            // Neither argument is checked for null here; a missing dependency surfaces only when
            // the first method queues work.
            this.actionQueue = actionQueue;
            this.remManager = remManager;
        }

        #region IRemSystemManager

        /// <summary>
        /// The lambda captures remSessionId and remSystemCallback, and the implementation receives
        /// them unchanged when the queue executes the delegate.
        /// </summary>
        public void OpenSession(string remSessionId, IRemSystemCallback remSystemCallback)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.OpenSession(remSessionId, remSystemCallback);
                },
                                                 nameof(IRemSystemManager.OpenSession));
        }

        /// <summary>
        /// Same pattern as OpenSession: the launch configuration is captured by the closure and
        /// passed through as is.
        /// </summary>
        public void Connect(string remSessionId, RemLaunchConfiguration remLaunchConfig)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.Connect(remSessionId, remLaunchConfig);
                },
                                                 nameof(IRemSystemManager.Connect));
        }

        /// <summary>
        /// Queued under the same session key as Connect, so the queue receives the two calls in the
        /// order this wrapper is called.
        /// </summary>
        public void Disconnect(string remSessionId)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.Disconnect(remSessionId);
                },
                                                 nameof(IRemSystemManager.Disconnect));
        }

        /// <summary>
        /// Only forwards the request; any checks against the session's state are left to the
        /// wrapped implementation.
        /// </summary>
        public void CloseSession(string remSessionId)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.CloseSession(remSessionId);
                },
                                                 nameof(IRemSystemManager.CloseSession));
        }

        /// <summary>
        /// The queued item is named after the interface member through nameof, so renaming the
        /// interface method renames the label as well.
        /// </summary>
        public void StoreDataInRemSystem(string remSessionId)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.StoreDataInRemSystem(remSessionId);
                },
                                                 nameof(IRemSystemManager.StoreDataInRemSystem));
        }

        /// <summary>
        /// activityConfig is captured by reference in the lambda, so later changes to that object
        /// before the delegate runs are seen by the implementation.
        /// </summary>
        public void StartRemActivity(string remSessionId, RemActivityConfiguration activityConfig)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.StartRemActivity(remSessionId, activityConfig);
                },
                                                 nameof(IRemSystemManager.StartRemActivity));
        }

        public void StopRemActivity(string remSessionId)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.StopRemActivity(remSessionId);
                },
                                                 nameof(IRemSystemManager.StopRemActivity));
        }

        /// <summary>
        /// Query methods use QueuePriorityFunction with an explicit type argument and return its
        /// Result, so the caller gets the implementation's value.
        /// </summary>
        public RemSignalProperties[] GetCSignals(string remSessionId)
        {
            // Reading Result is what makes this method return the array from GetCSignals instead
            // of the object the queue hands back.
            return this.actionQueue.QueuePriorityFunction<RemSignalProperties[]>(remSessionId, () => this.remManager.GetCSignals(remSessionId),
                                                                                 nameof(IRemSystemManager.GetCSignals)).Result;
        }

        public RemCouplerType[] GetCCouplerCodes(string remSessionId)
        {
            return this.actionQueue.QueuePriorityFunction<RemCouplerType[]>(remSessionId, () => this.remManager.GetCCouplerCodes(remSessionId),
                                                                            nameof(IRemSystemManager.GetCCouplerCodes)).Result;
        }

        public RemMeasurementType[] GetCMeasTypes(string remSessionId)
        {
            return this.actionQueue.QueuePriorityFunction<RemMeasurementType[]>(remSessionId, () => this.remManager.GetCMeasTypes(remSessionId),
                                                                                nameof(IRemSystemManager.GetCMeasTypes)).Result;
        }

        /// <summary>
        /// Same shape as the other queries: the session id is both the queue key and the argument
        /// to the implementation.
        /// </summary>
        public RemSystemCapability[] GetRemSystemCapabilities(string remSessionId)
        {
            return this.actionQueue.QueuePriorityFunction<RemSystemCapability[]>(remSessionId, () => this.remManager.GetRemSystemCapabilities(remSessionId),
                                                                                 nameof(IRemSystemManager.GetRemSystemCapabilities)).Result;
        }

        public string[] GetSupportedRationales(string remSessionId)
        {
            return this.actionQueue.QueuePriorityFunction<string[]>(remSessionId, () => this.remManager.GetSupportedRationales(remSessionId),
                                                                    nameof(IRemSystemManager.GetSupportedRationales)).Result;
        }

        /// <summary>
        /// targetParameters is captured and forwarded unchanged; the RemTarget returned comes from
        /// the implementation through the queue's Result.
        /// </summary>
        public RemTarget GetRemTarget(string remSessionId, RemTargetParameters targetParameters)
        {
            return this.actionQueue.QueuePriorityFunction<RemTarget>(remSessionId, () => this.remManager.GetRemTarget(remSessionId, targetParameters),
                                                                     nameof(IRemSystemManager.GetRemTarget)).Result;
        }

        /// <summary>
        /// The Sideable wrapper type is the queue's type argument and is returned to the caller as
        /// produced by the implementation.
        /// </summary>
        public Sideable<RemCalibration> RequestCalibration(string remSessionId)
        {
            return this.actionQueue.QueuePriorityFunction<Sideable<RemCalibration>>(remSessionId, () => this.remManager.RequestCalibration(remSessionId),
                                                                                    nameof(IRemSystemManager.RequestCalibration)).Result;
        }

        public void SetMeasurementEnvironment(string remSessionId, MeasurementEnvironment environment)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.SetMeasurementEnvironment(remSessionId, environment);
                },
                                                 nameof(IRemSystemManager.SetMeasurementEnvironment));
        }

        public void SetRemVocalEffort(string remSessionId, VocalEffort vocalEffort)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.SetRemVocalEffort(remSessionId, vocalEffort);
                },
                                                 nameof(IRemSystemManager.SetRemVocalEffort));
        }

        /// <summary>
        /// All five arguments, including rationale and curveIndex, are captured by the closure and
        /// forwarded in the same order.
        /// </summary>
        public void SetTargetCurve(string remSessionId, RemTarget remTarget, RemActivityType remActivityType, string rationale, int curveIndex)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.SetTargetCurve(remSessionId, remTarget, remActivityType, rationale, curveIndex);
                },
                                                 nameof(IRemSystemManager.SetTargetCurve));
        }

        /// <summary>
        /// Returns the probe guide configuration through Result, like the other query methods.
        /// </summary>
        public ProbeGuideConfig PrepareProbeGuide(string remSessionId)
        {
            return this.actionQueue.QueuePriorityFunction<ProbeGuideConfig>(remSessionId, () => this.remManager.PrepareProbeGuide(remSessionId),
                                                                            nameof(IRemSystemManager.PrepareProbeGuide)).Result;
        }

        /// <summary>
        /// Queued as a priority action under the session key, matching PrepareProbeGuide.
        /// </summary>
        public void CloseProbeGuide(string remSessionId)
        {
            this.actionQueue.QueuePriorityAction(remSessionId, () =>
                {
                    this.remManager.CloseProbeGuide(remSessionId);
                },
                                                 nameof(IRemSystemManager.CloseProbeGuide));
        }

        #endregion
    }
}
