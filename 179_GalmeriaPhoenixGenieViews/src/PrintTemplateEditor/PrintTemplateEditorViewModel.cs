/*
 * Runs the modal print template editor. Initialize loads the template named by the state id, or
 * starts a new one, wraps it in a PrintTemplateViewModel and builds an edit-mode title page
 * preview from it. It then sizes the page from the printable area. Each property change on the
 * template rebuilds the preview from a fresh DTO. Logo commands change the alignment or replace
 * the image through ImageHelper.NormalizeImage. Save validates through storage before writing;
 * Cancel asks for confirmation only when there are edits. Both end in Exit, which sets
 * DialogResult and publishes PrintTemplateEditionCompletedEvent.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Reports;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Support.Events; // restored (PrintTemplateEditionCompletedEvent is there)
using Galmeria.Phoenix.GenieViews.TitlePage;

namespace Galmeria.Phoenix.GenieViews.PrintTemplateEditor
{
    [Export(typeof(PrintTemplateEditorViewModel), IsSingleton = false)]
    public class PrintTemplateEditorViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IPrintTemplateStorageSupport> printTemplateStorageSupport;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IOpenFileService> openFileService;
        private readonly Lazy<IPrintSupport> printSupport;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly PrintTemplateViewModel.Factory printTemplateViewModelFactory;
        private readonly TitlePageViewModel.Factory titlePageViewModelFactory;
        private TitlePageParameters titlePageParameters;

        public double Width { get; private set; }
        public double Height { get; private set; }
        /// <summary>
        /// Gives height over width, or 1 while Width is not positive, for example before
        /// Initialize. A 600 by 800 area gives 1.333.
        /// </summary>
        public double AspectRatio => Width > 0 ? Height / Width : 1;

        public PrintTemplateViewModel PrintTemplate
        {
            get => GetBackingValue<PrintTemplateViewModel>();
            set => SetBackingValue(value);
        }

        public ITitlePageViewModel TitlePage
        {
            get => GetBackingValue<ITitlePageViewModel>();
            set => SetBackingValue(value);
        }

        public UICommand LogoLeftAlignCommand { get; private set; }
        public UICommand LogoCenterAlignCommand { get; private set; }
        public UICommand LogoRightAlignCommand { get; private set; }
        public UICommand LogoSelectImageCommand { get; private set; }
        public UICommand LogoDropImageCommand { get; private set; }

        [ImportingConstructor]
        public PrintTemplateEditorViewModel(Lazy<IPrintTemplateStorageSupport> printTemplateStorageSupport, Lazy<IConfirmationService> confirmationService, IViewModelSupport viewModelSupport, Lazy<IOpenFileService> openFileService, Lazy<IPrintSupport> printSupport, Lazy<IPhoenixStringResolver> phoenixStringResolver, PrintTemplateViewModel.Factory printTemplateViewModelFactory, TitlePageViewModel.Factory titlePageViewModelFactory) : base(viewModelSupport)
        {
            this.printTemplateStorageSupport = printTemplateStorageSupport;
            this.confirmationService = confirmationService;
            this.openFileService = openFileService;
            this.printSupport = printSupport;
            this.phoenixStringResolver = phoenixStringResolver;
            this.printTemplateViewModelFactory = printTemplateViewModelFactory;
            this.titlePageViewModelFactory = titlePageViewModelFactory;
        }

        public override void Initialize(object state)
        {
            base.Initialize(state);
            // The state must be a string or null; any other type throws here.
            var id = (string)state;
            PrintTemplateDto currentTemplate;
            if (id == null)
            {
                // A new template starts with the table of contents turned on.
                currentTemplate = new PrintTemplateDto { HasTableOfContents = true };
                Title = phoenixStringResolver.Value.GetString("String.PrintTemplateEditor.Title.AddNew");
            }
            else
            {
                currentTemplate = printTemplateStorageSupport.Value.GetPrintTemplateById(id);
                Title = string.Format(CultureInfo.CurrentCulture, phoenixStringResolver.Value.GetString("String.PrintTemplateEditor.Title.EditTitle.Format(TitlePageName)"), currentTemplate.TemplateName);
            }

            PrintTemplate = PrintTemplateViewModel.FromDTO(currentTemplate, printTemplateViewModelFactory);
            // Clearing the flag after loading means the loaded values do not count as edits, so
            // Cancel closes without a prompt until the user changes something.
            PrintTemplate.SetChanged(false);
            // Subscribing after the load means changes raised while the wrapper was being filled
            // never trigger a preview rebuild.
            PrintTemplate.PropertyChanged += OnPropertyChanged;

            titlePageParameters = new TitlePageParameters
            {
                Template = currentTemplate,
                Contents = new System.Collections.Generic.List<TableOfContentsEntry>(),
            };

            var titlePageViewModel = titlePageViewModelFactory();
            // Edit mode is set before Initialize so the preview is built in that mode. No table of
            // contents entries are passed.
            titlePageViewModel.IsInEditMode = true;
            titlePageViewModel.Initialize(titlePageParameters);
            TitlePage = titlePageViewModel;

            // The page size sets Width and Height, which feed AspectRatio.
            var printableAreaSize = printSupport.Value.GetPrintableAreaSize();
            Width = printableAreaSize.Width;
            Height = printableAreaSize.Height;
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // Save and Cancel go into the Commands collection, while the logo commands below are
            // exposed as properties for direct binding.
            Commands.Add(new UICommand(ExecuteSave)
            {
                Id = "Save",
                LabelKey = "String.Common.Command.Save.Label"
            });
            Commands.Add(new UICommand(ExecuteCancel)
            {
                Id = "Cancel",
                LabelKey = "String.Common.Command.Discard.Label"
            });
            LogoLeftAlignCommand = new UICommand(LeftAlignLogoImage)
            {
                Id = "LogoLeftAlign",
                DescriptionKey = "String.PrintTemplateEditor.LeftAlign.Description"
            };
            LogoCenterAlignCommand = new UICommand(CenterAlignLogoImage)
            {
                Id = "LogoCenterAlign",
                DescriptionKey = "String.PrintTemplateEditor.CenterAlign.Description"
            };
            LogoRightAlignCommand = new UICommand(RightAlignLogoImage)
            {
                Id = "LogoRightAlign",
                DescriptionKey = "String.PrintTemplateEditor.RightAlign.Description"
            };
            LogoSelectImageCommand = new UICommand(SelectLogoImage)
            {
                Id = "LogoSelect",
                DescriptionKey = "String.PrintTemplateEditor.SelectLogo.Description"
            };
            LogoDropImageCommand = new UICommand(DropLogoImage)
            {
                Id = "LogoDrop",
                DescriptionKey = "String.PrintTemplateEditor.DropLogo.Description"
            };
        }

        private void SelectLogoImage()
        {
            var imageFile = openFileService.Value.GetFileName(phoenixStringResolver.Value.GetString("String.PrintTemplateEditor.UploadImage.Title"), phoenixStringResolver.Value.GetString("String.PrintTemplateEditor.UploadImage.Filter"));
            // A null file name means no file was chosen, so the current logo is kept.
            if (imageFile == null)
            {
                return;
            }

            // The old logo is cleared first, so any failure below leaves no logo and shows the
            // invalid-image message.
            PrintTemplate.ImageSerialized = null;
            byte[] imageBytes = null;
            // A file that cannot be read leaves imageBytes null, which falls through to the
            // invalid-image message.
            try
            {
                imageBytes = File.ReadAllBytes(imageFile);
            }
            catch
            {
            }
            if (imageBytes != null)
            {
                // With maxHeight 60 the decode height is capped at 750 pixels (see ImageHelper). A
                // null result means the file was not a usable image or memory ran out.
                PrintTemplate.ImageSerialized = ImageHelper.NormalizeImage(imageBytes, maxHeight: 60);
            }

            if (PrintTemplate.ImageSerialized == null)
            {
                DisplayValidationMessage("String.PrintTemplateEditor.UploadImageInvalid.Title", "String.PrintTemplateEditor.UploadImageInvalid.Content");
            }
        }

        private void DropLogoImage()
        {
            PrintTemplate.ImageSerialized = null;
        }

        private void LeftAlignLogoImage()
        {
            PrintTemplate.LogoAlignment = HorizontalAlignment.Left;
        }

        private void CenterAlignLogoImage()
        {
            PrintTemplate.LogoAlignment = HorizontalAlignment.Center;
        }

        private void RightAlignLogoImage()
        {
            PrintTemplate.LogoAlignment = HorizontalAlignment.Right;
        }

        private void ExecuteCancel()
        {
            // With edits pending, Ok exits without saving and Cancel does nothing, which leaves
            // the dialog open.
            if (PrintTemplate.IsChanged)
            {
                confirmationService.Value.RequestConfirmation(new System.Collections.Generic.Dictionary<string, Action>
                {
                    ["Ok"] = () => Exit(false),
                    ["Cancel"] = () => { },
                }, "String.PrintTemplateEditor.Discard.Title", "String.PrintTemplateEditor.Discard.Content", severity: Severity.Warning); // isCancelEnabled/process dropped: the service has no such options
            }
            else
            {
                Exit(false);
            }
        }

        private void ExecuteSave()
        {
            // Validates a DTO snapshot of the current edits. Only an Ok result is saved and closes
            // the dialog.
            var validationResult = printTemplateStorageSupport.Value.ValidatePrintTemplate(PrintTemplateViewModel.ToDTO(PrintTemplate));
            if (validationResult == PrintTemplateValidationResult.Ok)
            {
                Save();
                Exit(true);
            }
            else
            {
                // Each failure keeps the dialog open so the user can correct the template.
                DisplayProperValidationMessage(validationResult);
            }
        }

        private void Exit(bool changesSaved)
        {
            // DialogResult is set before the event is published, and the event carries the
            // template id so listeners can find the edited template.
            DialogResult = changesSaved;
            PublishEvent(new PrintTemplateEditionCompletedEvent
            {
                ChangesSaved = changesSaved,
                TemplateId = PrintTemplate.Id,
            });
        }

        private void DisplayProperValidationMessage(PrintTemplateValidationResult validationResult)
        {
            // Results without a case here show no message.
            switch (validationResult)

            {
                case PrintTemplateValidationResult.TemplateNameNotFilled:
                    DisplayValidationMessage("String.PrintTemplateEditor.TemplateNameNotFilled.Title", "String.PrintTemplateEditor.TemplateNameNotFilled.Content");
                    break;
                case PrintTemplateValidationResult.TemplateNameAlreadyExists:
                    DisplayValidationMessage("String.PrintTemplateEditor.TemplateNameAlreadyExists.Title", "String.PrintTemplateEditor.TemplateNameAlreadyExists.Content");
                    break;
            }
        }

        /// <summary>
        /// Shows a warning whose single Ok choice only dismisses it.
        /// </summary>
        private void DisplayValidationMessage(string titlePath, string contentPath)
        {
            confirmationService.Value.RequestConfirmation(new System.Collections.Generic.Dictionary<string, Action>
            {
                ["Ok"] = () => { },
            }, titlePath, contentPath, severity: Severity.Warning); // as above
        }

        private void Save()
        {
            printTemplateStorageSupport.Value.AddOrUpdatePrintTemplate(PrintTemplateViewModel.ToDTO(PrintTemplate));
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events named TitlePage are ignored; every other change rebuilds the preview.
            if (e.PropertyName == nameof(TitlePage))
            {
                return;
            }
            // Each change builds a new title page view model from the current edits instead of
            // updating the existing one.
            var titlePageViewModel = titlePageViewModelFactory();
            titlePageViewModel.IsInEditMode = true;
            var parameters = new TitlePageParameters
            {
                Template = PrintTemplateViewModel.ToDTO(PrintTemplate),
                Contents = new System.Collections.Generic.List<TableOfContentsEntry>(),
            };
            titlePageViewModel.Initialize(parameters);
            // Names TitlePage explicitly so the value lands in that property's backing slot, since
            // this runs outside the property's own setter.
            SetBackingValue(titlePageViewModel, nameof(PrintTemplateEditorViewModel.TitlePage));
        }
    }
}
