/*
 * Builds the data for a report's title page. Initialize first runs the base initialization, then
 * reads the state as TitlePageParameters and fills three groups: the care professional's details
 * and an optional header image from the template, the client's session date and name, and a table
 * of contents. The injected services are Lazy and are resolved through Value only while Initialize
 * runs. IsInEditMode is read during Initialize, so it must be set before that call; changing it
 * later does not rebuild the groups.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.GenieViews.PrintTemplateEditor;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.GenieViews.TitlePage
{
    /// <summary>
    /// TitlePageViewModel
    /// </summary>
    [Export(typeof(TitlePageViewModel), IsSingleton = false)]
    public class TitlePageViewModel : Reports.ReportViewModelBase, ITitlePageViewModel, ILoggable
    {
        #region Dependencies

        /// <summary>
        /// clientManager supplies the client name, sessionManager the session date, fittingSupport
        /// the current client id, stringResolver the name format and displayDateTimeProvider the
        /// date formatting.
        /// </summary>
        private readonly Lazy<IOfficeClientManager> clientManager;
        private readonly Lazy<IOfficeSessionManager> sessionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

        #endregion

        /// <summary>
        /// Gets the logging.
        /// </summary>
        public ILogging Logging => logging?.Value;

        #region ImportingConstructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TitlePageViewModel"/> class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="clientManager">The client manager.</param>
        /// <param name="sessionManager">The session manager.</param>
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="temporarySessionManager">The temporary session manager.</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        /// <param name="acousticsManager">The acoustics manager.</param>
        /// <param name="frequencyLoweringTrimmerHelper">The frequency lowering trimmer helper.</param>
        /// <param name="sortingService">The sorting service.</param>
        /// <param name="stringResolver">The string resolver.</param>
        /// <param name="displayDateTimeProvider">The display date time provider.</param>
        /// <param name="localControlsSupport">The local controls support.</param>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public TitlePageViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IOfficeClientManager> clientManager,
            Lazy<IOfficeSessionManager> sessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<ILocalControlsSupport> localControlsSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<TitlePageViewModel>> logging = null)
            : base(viewModelSupport, trimmerManager, frequencyLoweringTrimmerHelper, temporarySessionManager, acousticsManager, sortingService, localControlsSupport)
        {
            this.clientManager = clientManager;
            this.sessionManager = sessionManager;
            this.fittingSupport = fittingSupport;
            this.stringResolver = stringResolver;
            this.displayDateTimeProvider = displayDateTimeProvider;
            // The logging import is optional and defaults to null, which is why the Logging
            // property uses a null-conditional read.
            this.logging = logging;
        }

        #endregion

        #region Data

        /// <summary>
        /// Gets the header alignment.
        /// </summary>
        /// <value>
        /// The header alignment.
        /// </value>
        public HorizontalAlignment Alignment
        {
            // Set only when the template has non-empty image data; otherwise it keeps the enum
            // default, Left.
            get; private set;
        }

        /// <summary>
        /// Gets the header image.
        /// </summary>
        /// <value>
        /// The header image.
        /// </value>
        public ImageSource Image
        {
            // Stays null when the template has no image data or when decoding the data throws.
            get; private set;
        }

        /// <summary>
        /// Gets the client data.
        /// </summary>
        public HierarchicalUIData PatientInformation
        {
            get; private set;
        }

        /// <summary>
        /// Gets the healthcare professional information.
        /// </summary>
        public HierarchicalUIData HcpInformation
        {
            get; private set;
        }

        /// <summary>
        /// Gets the text data.
        /// </summary>
        public HierarchicalUIData TableOfContents
        {
            get; private set;
        }

        /// <summary>
        /// Gets the name of the template.
        /// </summary>
        /// <value>
        /// The name of the template.
        /// </value>
        public string TemplateName
        {
            // Null when the state is not a TitlePageParameters or carries no template.
            get; private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in edit mode.
        /// </summary>
        public bool IsInEditMode
        {
            // Initialize reads this, so set it first; when true, the session date and client name
            // are left blank.
            get; set;
        }
        #endregion

        #region Get<Xx>Session
        /// <summary>
        /// Assigned in the constructor; it may hold null because the import is optional.
        /// </summary>
        private readonly Lazy<ILogging<TitlePageViewModel>> logging;

        /// <summary>
        /// Resolves the date in two lookups, first the client's session summary and then the active
        /// session's summary. It returns today's date when there is no client id, no summary, no
        /// active session id, or no session summary. For example, a client with no active session
        /// gets today's date.
        /// </summary>
        private DateTime GetSessionDate()
        {
            // Without a client id no lookup is made and the method falls straight through to the
            // fallback.
            var clientSummary = (fittingSupport.Value.ClientId != null) ? sessionManager.Value.LoadClientSessionSummary(fittingSupport.Value.ClientId) : null;
            OfficeSessionSummary activeSession = null;

            if (clientSummary?.ActiveSessionId != null)
            {
                activeSession = sessionManager.Value.LoadSessionSummary(clientSummary.ActiveSessionId);
            }

            // DateTime.Today carries a midnight time, so only its date part is meaningful for the
            // short-date display.
            return activeSession?.CreationDate ?? DateTime.Today;
        }

        #endregion

        /// <summary>
        /// Initializes the module.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="locale">The locale.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2:locale", Justification = "Parameter validation optimized for Release")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0:state", Justification = "Parameter validation optimized for Release")]
        public override void Initialize(object state, string locale)
        {
            // Runs the base setup before any of this class's fields are built.
            base.Initialize(state, locale);

            // Safe cast as the caller ensures it's allowed
            // If it's not a parameters object we recover from some errors by acting as if no values are set.
            var parameters = state as TitlePageParameters;
            // Is null when parameters is null, so every later template?. read yields null and the
            // items get empty descriptions.
            var template = parameters?.Template;

            #region Health care professional information

            // Its three items are added in a fixed order, name, clinic and address, which is the
            // order they are listed.
            HcpInformation = new HierarchicalUIData
            {
                LabelKey = "String.Reports.TitlePage.HearingCareProfessional.Header",
                Locale = locale
            };

            HcpInformation.Items.Add(new UIDataItem
            {
                LabelKey = "String.Reports.TitlePage.HearingCareProfessionalName.Label",
                Locale = locale,
                Description = template?.HcpName
            });

            HcpInformation.Items.Add(new UIDataItem
            {
                LabelKey = "String.Reports.TitlePage.ClinicName.Label",
                Locale = locale,
                Description = template?.DepartmentName
            });

            HcpInformation.Items.Add(new UIDataItem
            {
                LabelKey = "String.Reports.TitlePage.Address.Label",
                Locale = locale,
                Description = template?.Address
            });

            TemplateName = template?.TemplateName;
            // The image is decoded only when the template exists and ImageSerialized has a length
            // greater than zero.
            if (template?.ImageSerialized != null && template != null && template.ImageSerialized.Length > 0)
            {
                // A decode failure is logged as a warning and leaves Image null, but the alignment
                // below is still applied.
                try
                {
                    this.Image = ImageHelper.GetImageSource(template.ImageSerialized);
                }
                catch (Exception e)
                {
                    this.Log().Warn("Title page header image could not be loaded.", e);
                    this.Image = null;
                }

                // Casts the template's logo alignment value directly to HorizontalAlignment, so
                // that value must match one of the enum's members.
                this.Alignment = (HorizontalAlignment)template.LogoAlignment;
            }

            #endregion

            #region Client information

            PatientInformation = new HierarchicalUIData
            {
                LabelKey = "String.Reports.TitlePage.ClientDocuments.Header",
                Locale = locale
            };

            // In edit mode the label is empty and GetSessionDate is not called, so no session
            // lookup happens.
            var sessionDateTimeLabel = IsInEditMode ? string.Empty : displayDateTimeProvider.Value.ToShortDateString(GetSessionDate(), false);
            PatientInformation.Items.Add(new UIDataItem
            {
                LabelKey = "String.Reports.TitlePage.SessionDate.Label",
                Locale = locale,
                Description = sessionDateTimeLabel
            });

            // The name comes from the client manager, a separate lookup from the session summary
            // used for the date.
            var clientSummary = (fittingSupport.Value.ClientId != null) ? clientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId) : null;
            var clientName = string.Empty;

            if (clientSummary != null && !IsInEditMode)
            {
                // The localized format receives the first name as argument 0 and the last name as
                // argument 1.
                var stringFormat = this.stringResolver.Value.GetString("String.ClientReport.ClientInformation.ClientName.Format(FirstName.LastName)", locale);
                clientName = string.Format(CurrentCulture, stringFormat, clientSummary.FirstName, clientSummary.LastName);
            }

            PatientInformation.Items.Add(new UIDataItem
            {
                LabelKey = "String.Reports.TitlePage.ClientName.Label",
                Locale = locale,
                Description = clientName
            });
            #endregion

            // IsAvailable is false when there is no template, so the table can be hidden while
            // still holding items.
            TableOfContents = new HierarchicalUIData
            {
                LabelKey = "String.Reports.TitlePage.TableOfContents.Header",
                Locale = locale,
                IsAvailable = template?.HasTableOfContents ?? false,
            };

            if (parameters?.Contents != null)
            {
                foreach (var element in parameters.Contents)
                {
                    // Page is stored zero-based and is shown one-based, so an entry at Page 0
                    // displays as page 1.
                    TableOfContents.Items.Add(new UIDataItem { Label = element.Title, Locale = locale, Description = element.Page + 1 });
                }
            }
        }
        #region TitlePageViewModelFactory

        /// <summary>
        /// Factory for <see cref="TitlePageViewModel" />.
        /// </summary>
        [ImportingFactory]
        public delegate TitlePageViewModel Factory();

        #endregion
    }
}
