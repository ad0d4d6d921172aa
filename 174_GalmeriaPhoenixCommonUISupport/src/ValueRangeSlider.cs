/*
 * Backs a two-handle range control for one matrix trimmer of the current fitting session, using
 * cells [0][0] and [0][1] as the lower and upper values. Initialize, and later TrimmerChangedEvent
 * notifications for the same session, load the trimmer's limits, values and step while coercion is
 * suspended. Moving one handle coerces the other through the shared suspendCoerce flag.
 * CommitValuesCommand turns the difference from the loaded trimmer into step deltas, records an
 * undo action and sends the deltas to the trimmer manager. Derived classes choose the trimmer
 * through Path, UnitName and TrimmerName, and word the undo text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class ValueRangeSlider : UIDataItem, IInitializing
    {
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Holds 0 or 1; it is 1 while one setter coerces the other or while data is loaded, so the
        /// second setter does not coerce back.
        /// </summary>
        private int suspendCoerce;
        /// <summary>
        /// The last trimmer loaded; its Value is the reference that both coercion and commit deltas
        /// are measured against.
        /// </summary>
        private MatrixTrimmer matrixTrimmer;

        protected Lazy<IProvideFittingSession> ProvideFittingSession { get; }
        protected Lazy<ITrimmerManager> TrimmerManager { get; }
        protected Lazy<IUndoRedoManager> UndoRedoManager { get; }

        /// <summary>
        /// Set during Initialize from Path; it stays null when no instrument is present.
        /// </summary>
        public IEnumerable<string> QueriedPaths { get; private set; }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public bool IsAvailable
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Set to true when a commit is sent and back to false when a matching trimmer change
        /// arrives.
        /// </summary>
        public bool ValuesReadonly
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public double LowerMinLimit
        {
            get => GetBackingValue<double>();
            private set => SetBackingValue(value);
        }

        public double LowerMaxLimit
        {
            get => GetBackingValue<double>();
            private set => SetBackingValue(value);
        }

        public double UpperMinLimit
        {
            get => GetBackingValue<double>();
            private set => SetBackingValue(value);
        }

        public double UpperMaxLimit
        {
            get => GetBackingValue<double>();
            private set => SetBackingValue(value);
        }

        public double Step
        {
            get => GetBackingValue<double>();
            private set => SetBackingValue(value);
        }

        public IUICommand CommitValuesCommand
        {
            get => GetBackingValue<UICommand>();
            private set => SetBackingValue<IUICommand>(value);
        }

        public double LowerValue
        {
            get => GetBackingValue<double>();
            set
            {
                SetBackingValue(value);
                // CompareExchange claims the flag only when it is 0, so the UpperValue assignment
                // below runs with the flag already set and skips its own coercion.
                if (matrixTrimmer?.Value is not null && Interlocked.CompareExchange(ref suspendCoerce, 1, 0) == 0)
                {
                    // Equal handles are pushed apart: with Step 1, moving lower onto an upper of
                    // 20 lifts upper to 21.
                    if (Math.Abs(value - UpperValue) < double.Epsilon)
                    {
                        UpperValue += matrixTrimmer.MinDelta;
                    }
                    else if (Math.Abs(value - matrixTrimmer.Value[0][1]) > double.Epsilon &&
                             Math.Abs(UpperValue - matrixTrimmer.Value[0][1]) > double.Epsilon)
                    {
                        // Once the handles differ, an upper value that was pushed off the stored
                        // one is restored: with stored [10, 20] and upper pushed to 21, setting
                        // lower to 15 brings upper back to 20.
                        UpperValue = matrixTrimmer.Value[0][1];
                    }

                    suspendCoerce = 0;
                }
                // Runs on every set, whether or not coercion happened.
                OnValueChanged();
            }
        }

        public double UpperValue
        {
            get => GetBackingValue<double>();
            set
            {
                SetBackingValue(value);
                if (matrixTrimmer?.Value is not null && Interlocked.CompareExchange(ref suspendCoerce, 1, 0) == 0)
                {
                    // This mirrors LowerValue: an upper value landing on lower drops lower by one
                    // MinDelta; otherwise, a lower value pushed off the stored [0][0] is restored.
                    if (Math.Abs(value - LowerValue) < double.Epsilon)
                    {
                        LowerValue -= matrixTrimmer.MinDelta;
                    }
                    else if (Math.Abs(value - matrixTrimmer.Value[0][0]) > double.Epsilon &&
                             Math.Abs(LowerValue - matrixTrimmer.Value[0][0]) > double.Epsilon)
                    {
                        LowerValue = matrixTrimmer.Value[0][0];
                    }

                    suspendCoerce = 0;
                }
                OnValueChanged();
            }
        }

        protected ValueRangeSlider(Lazy<IEventAggregator> eventAggregator,
            Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager) : base(eventAggregator)
        {
            ProvideFittingSession = provideFittingSession;
            this.selectionSupport = selectionSupport;
            TrimmerManager = trimmerManager;
            UndoRedoManager = undoRedoManager;
        }

        /// <summary>
        /// Recreates the commit command and loads the first trimmer found under Path. With no
        /// instrument or no trimmer, nothing is loaded and the default checks report the slider as
        /// unavailable and disabled.
        /// </summary>
        public virtual void Initialize()
        {
            CommitValuesCommand = new UICommand(ModifyTrimmer);

            MatrixTrimmer matrixTrim = null;

            if (HasAnyInstrument())
            {
                string sessionId = ProvideFittingSession.Value.SessionId;
                QueriedPaths = TrimmerManager.Value.QueryTrimmerPaths(sessionId, Path);
                MatrixTrimmer[] trimmers = TrimmerManager.Value.GetMatrixTrimmers(sessionId, QueriedPaths.ToArray());
                // True only for a non-null, non-empty array.
                if (trimmers is {Length: > 0})
                {
                    matrixTrim = trimmers.First();
                    UpdateDataSuspendCoerce(matrixTrim);
                }
            }

            IsAvailable = IsTrimmerAvailable(matrixTrim);
            IsEnabled = IsTrimmerEnabled(matrixTrim);
        }

        /// <summary>
        /// Same as Initialize, including a new CommitValuesCommand instance.
        /// </summary>
        public void Reinitialize()
        {
            Initialize();
        }

        public void SubscribeToEvents()
        {
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
        }

        public void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
        }

        protected virtual bool IsTrimmerAvailable(MatrixTrimmer trimmer)
        {
            return trimmer != null;
        }

        protected virtual bool IsTrimmerEnabled(MatrixTrimmer trimmer)
        {
            return trimmer is not null && !trimmer.IsReadOnly;
        }

        protected virtual void OnValueChanged()
        {
        }

        protected abstract string UnitName { get; }
        protected abstract string TrimmerName { get; }
        public abstract string Path { get; }
        protected abstract string CreateUndoActionString(IReadOnlyList<MatrixTrimmerDelta> deltas, StrictSide[] sides);

        /// <summary>
        /// Copies the limits, values and step from row 0; a null trimmer or a null array yields 0.
        /// The class calls this only through UpdateDataSuspendCoerce, so the two value setters do
        /// not coerce each other here.
        /// </summary>
        protected virtual void UpdateData(MatrixTrimmer trimmer)
        {
            LowerMinLimit = trimmer?.MinLimit?[0][0] ?? 0.0d;
            LowerMaxLimit = trimmer?.MaxLimit?[0][0] ?? 0.0d;

            UpperMinLimit = trimmer?.MinLimit?[0][1] ?? 0.0d;
            UpperMaxLimit = trimmer?.MaxLimit?[0][1] ?? 0.0d;

            LowerValue = trimmer?.Value?[0][0] ?? 0.0d;
            UpperValue = trimmer?.Value?[0][1] ?? 0.0d;

            Step = trimmer?.MinDelta ?? 0.0d;
        }

        /// <summary>
        /// Keeps only the paths whose Unit and Trimmer parts equal this slider's names by ordinal
        /// string comparison.
        /// </summary>
        protected virtual string[] FilterTrimmerPaths(string[] trimmerPaths)
        {
            return trimmerPaths.Where(p => TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == UnitName &&
                                           TrimmerPath.GetPart(p, TrimmerPathKey.Trimmer) == TrimmerName).ToArray();
        }

        protected virtual bool HasAnyInstrument()
        {
            return selectionSupport.Value.HasAnyInstrument;
        }

        /// <summary>
        /// Ignores other sessions and non-matching paths. A match clears ValuesReadonly and reloads
        /// the first matching trimmer; if none comes back, the values drop to zero and the slider
        /// reports unavailable.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId != ProvideFittingSession.Value.SessionId)
            {
                return;
            }

            string[] paths = FilterTrimmerPaths(e.TrimmerPath);
            if (paths.Any())
            {
                ValuesReadonly = false;
                MatrixTrimmer trimmer = TrimmerManager.Value.GetMatrixTrimmers(e.FittingSessionId, paths).FirstOrDefault();
                UpdateDataSuspendCoerce(trimmer);

                IsEnabled = IsTrimmerEnabled(trimmer);
                IsAvailable = IsTrimmerAvailable(trimmer);
            }
        }

        private void UpdateDataSuspendCoerce(MatrixTrimmer trimmer)
        {
            suspendCoerce = 1;
            matrixTrimmer = trimmer;
            UpdateData(trimmer);
            suspendCoerce = 0;
        }

        private void ModifyTrimmer()
        {
            MatrixTrimmer trimmer = matrixTrimmer;
            if (trimmer?.Value == null)
            {
                return;
            }

            List<MatrixTrimmerDelta> deltas = new List<MatrixTrimmerDelta>();
            double[] values = {LowerValue, UpperValue};

            for (int i = 0; i < 2; i++)
            {
                double current = trimmer.Value[0][i];
                // Counts whole steps toward the edited value, truncated toward zero: with stored
                // 10 and MinDelta 1, a value of 12.5 gives 2, while 9.5 gives 0 and adds no delta.
                int stepCount = (int) ((values[i] - current) / trimmer.MinDelta);
                if (stepCount != 0)
                {
                    // GridSelection marks only column i, so each delta moves exactly one handle.
                    deltas.Add(new MatrixTrimmerDelta
                    {
                        Grid = trimmer.Grid,
                        Path = trimmer.Path,
                        GridSelection = new[] {new[] {i == 0, i == 1}},
                        StepNumber = stepCount
                    });
                }
            }

            if (deltas.Count > 0)
            {
                // The undo action is recorded before the modification is sent, and ValuesReadonly
                // stays true until a matching trimmer change reloads the values.
                StrictSide[] sides = selectionSupport.Value.AvailableSides.ToArray();
                CreateUndoAction(deltas, sides);
                ValuesReadonly = true;
                TrimmerManager.Value.ModifyMatrixTrimmer(ProvideFittingSession.Value.SessionId, deltas.ToArray());
            }
        }

        private void CreateUndoAction(IReadOnlyList<MatrixTrimmerDelta> deltas, StrictSide[] sides)
        {
            string undoActionString = CreateUndoActionString(deltas, sides);
            UndoRedoManager.Value.CreateUndoAction(ProvideFittingSession.Value.SessionId, undoActionString);
        }

        /// <summary>
        /// Needs at least one delta, which ModifyTrimmer ensures. Two deltas mean both handles
        /// moved; a single delta is 'Lower' when its first column is selected.
        /// </summary>
        protected static string GetRangePartUndoActionSuffix(IReadOnlyList<MatrixTrimmerDelta> deltas)
        {
            return deltas.Count > 1 ? "Both" : deltas[0].GridSelection[0][0] ? "Lower" : "Upper";
        }

        /// <summary>
        /// The direction comes from the first delta only, so when both handles move, the lower one
        /// decides.
        /// </summary>
        protected static string GetDirectionUndoActionSuffix(IReadOnlyList<MatrixTrimmerDelta> deltas)
        {
            return deltas[0].StepNumber > 0 ? "Increase" : "Decrease";
        }
    }
}
