/*
 * Builds the localized message shown when a requested view is missing. Setting DesiredViewName
 * rebuilds MissingScreenMessage from a translated format string. Initialize sets a default name,
 * and UpdateMessage carries the LanguageChangeAware attribute.
 */
using System;
using System.Threading;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.MissingScreen
{
    [Export(typeof(MissingScreenViewModel), IsSingleton = false)]
    public class MissingScreenViewModel : PhoenixViewModelBase, IDesiredViewName
    {
     
        #region Constructors

        [ImportingConstructor]
        public MissingScreenViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
           
        }

        #endregion Constructors

        #region Public Properties

        public string MissingScreenMessage
        {
            get { return GetBackingValue<string>(nameof(MissingScreenMessage)); }
            set { SetBackingValue(value, nameof(MissingScreenMessage)); }
        }

       

        public string DesiredViewName
        {
            get { return GetBackingValue<string>(nameof(DesiredViewName)); }
            set
            {
                SetBackingValue(value, nameof(DesiredViewName));
                UpdateMessage();
            }
        }

        #endregion Public Properties

        #region Overridden Methods

        public override void Initialize()
        {
            base.Initialize();
            DesiredViewName = "MissingScreenView";
        }

        #endregion Overridden Methods


        #region Public Methods

        [LanguageChangeAware]
        public void UpdateMessage()
        {
            string translationFormat = "String.MissingScreen.Format(Name)".GetString();
            // The UI culture formats the translation, and {0} receives the view name. For example,
            // the name Settings is inserted into the translated sentence.
            MissingScreenMessage = string.Format(Thread.CurrentThread.CurrentUICulture, translationFormat, DesiredViewName);
        }

        #endregion
    }
}
