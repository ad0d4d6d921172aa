/*
 * Holds one feature's name plus selected and selectable flags for binding. Both flag setters raise
 * a change notification on every assignment, even when the value is unchanged; Name raises none.
 */
namespace Phoenix.Bootstrapper
{
    using Phoenix.Mvvm;

    public class FeatureSelection : ViewModelBase
    {
        private bool isSelected;
        
        private bool canSelect;

        public string Name
        {
            get;
            set;
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                this.RaisePropertyChanged(() => this.IsSelected);
            }
        }

        public bool CanSelect
        {
            get
            {
                return this.canSelect;
            }

            set
            {
                this.canSelect = value;
                this.RaisePropertyChanged(() => this.CanSelect);
            }
        }
    }
}
