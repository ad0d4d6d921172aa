using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// View model of one cell of a headered matrix (fitting grids, tables): its place (<see cref="RowId"/>,
    /// <see cref="ColumnId"/>, <see cref="GroupId"/>), its value and state, and the finer cells it stands for when
    /// collapsed (<see cref="Subitems"/>).
    /// </summary>
    public class CellViewModel : PhoenixLanguageAwareBase
    {
        public event EventHandler IsExpandedStateChanged = delegate
        {
        };

        public CellViewModel()
        {
            IsEnabled = true;
            IsColumnEnabled = true;
            Subitems = new UICollection<CellViewModel>();
        }

        [LanguageChangeAware]
        public object Value
        {
            // A delegate set through SetValueDelegate is read instead, as in HeaderViewModel
            get { return getValue == null ? GetBackingValue<object>() : getValue(); }
            set { SetBackingValue(value); }
        }

        private Func<object> getValue;

        /// <summary>
        /// Sets the cell value getter delegate (as HeaderViewModel.SetValueDelegate; 179 MaxWearingTimetableViewModel's
        /// cells read the hours of the current language through it).
        /// </summary>
        public void SetValueDelegate(Func<object> valueResolver)
        {
            this.getValue = valueResolver;
            RaisePropertyChanged(nameof(Value));
        }

        /// <summary>
        /// The cell's state name (e.g. a limit reached, a side), which the cell style shows.
        /// </summary>
        public string ValueState
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        [LanguageChangeAware]
        public object ToolTip
        {
            get { return GetBackingValue<object>(); }
            set { SetBackingValue(value); }
        }

        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsColumnEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Whether the value is the prescribed one.
        /// </summary>
        public bool IsPreferred
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsExpandable
        {
            get { return Subitems != null && Subitems.Count > 0; }
        }

        public bool IsExpanded
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                if (IsExpanded == value)
                {
                    return;
                }

                SetBackingValue(value);
                IsExpandedStateChanged(this, EventArgs.Empty);
            }
        }

        public UICollection<CellViewModel> Subitems
        {
            get { return GetBackingValue<UICollection<CellViewModel>>(); }
            set
            {
                SetBackingValue(value);
                RaisePropertyChanged(nameof(IsExpandable));
            }
        }

        public int GroupId
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        public int RowId
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        public int ColumnId
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }
    }
}
