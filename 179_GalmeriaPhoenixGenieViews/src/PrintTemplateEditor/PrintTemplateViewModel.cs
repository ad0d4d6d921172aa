/*
 * Holds the editable fields of one print template for the template editor, tracks whether the user
 * changed anything, and converts to and from PrintTemplateDto. Each setter stores its value and
 * sets IsChanged; setting ImageSerialized also rebuilds Image, which raises notifications for
 * Image and LogoAlignment. FromDTO fills a new instance from the injected factory and then clears
 * IsChanged, so a freshly loaded template reads as unchanged. The constructor sets up length
 * constraints and error groups for the input fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.GenieViews.PrintTemplateEditor
{
  [Export(typeof(PrintTemplateViewModel), IsSingleton = false)]
  public class PrintTemplateViewModel : NotifyPropertyChanged
  {
    public List<Constraint> TitleConstraints { get; }

    public List<Constraint> AudiologistClinicConstraints { get; }

    public List<Constraint> AddressConstraints { get; }

    public ImageSource Image
    {
      get => GetBackingValue<ImageSource>();
      private set
      {
        SetBackingValue(value);
        // LogoAlignment's getter depends on Image, so both properties are announced whenever the
        // image changes.
        RaisePropertyChanged(nameof(LogoAlignment), nameof(Image));
        SetChanged();
      }
    }

    public HorizontalAlignment LogoAlignment
    {
      // Without an image, Stretch is reported whatever is stored. ToDTO reads this getter, so an
      // image-less template is saved with Stretch's integer value.
      get => Image == null ? HorizontalAlignment.Stretch : GetBackingValue<HorizontalAlignment>();
      set
      {
        SetBackingValue(value);
        SetChanged();
      }
    }

    public bool IsChanged { get; private set; }
    public string Id { get; private set; }
    public byte[] ImageSerialized
    {
      get => GetBackingValue<byte[]>();
      set
      {
        SetBackingValue(value);
        // Decodes the bytes into a displayable image. The Image setter also sets IsChanged and
        // raises its notifications.
        Image = ImageHelper.GetImageSource(ImageSerialized);
        SetChanged();
      }
    }

    public string TemplateName
    {
      get => GetBackingValue<string>();
      set
      {
        SetBackingValue(value);
        SetChanged();
      }
    }

    public string DepartmentName
    {
      get => GetBackingValue<string>();
      set
      {
        SetBackingValue(value);
        SetChanged();
      }
    }

    public string HcpName
    {
      get => GetBackingValue<string>();
      set
      {
        SetBackingValue(value);
        SetChanged();
      }
    }

    public string Address
    {
      get => GetBackingValue<string>();
      set
      {
        SetBackingValue(value);
        SetChanged();
      }
    }

    public bool HasTableOfContents
    {
      get => GetBackingValue<bool>();
      set
      {
        SetBackingValue(value);
        SetChanged();
      }
    }

    /// <summary>
    /// Each property setter calls this with the default true; FromDTO passes false. IsChanged
    /// raises no property-changed notification.
    /// </summary>
    public void SetChanged(bool isChanged = true)
    {
      IsChanged = isChanged;
    }

    public ConstraintErrorsContainer ErrorsContainer { get; } = new ConstraintErrorsContainer();

    [ImportingConstructor]
    public PrintTemplateViewModel(Lazy<IInputConverter>[] converters)
    {
      // Titles are limited to 30 characters and clinic names to 60; an address is limited to 6
      // lines of up to 60 characters each.
      TitleConstraints = new List<Constraint>
      {
        new MaxLengthConstraint(converters) { ErrorMessageKey = "TooManyChars", MaximumLength = 30 }
      };

      AudiologistClinicConstraints = new List<Constraint>
      {
        new MaxLengthConstraint(converters) { ErrorMessageKey = "TooManyChars", MaximumLength = 60 }
      };

      AddressConstraints = new List<Constraint>
      {
        new MultilineLengthConstraint(converters) { ErrorMessageKey = "TooManyChars", MaximumLineCount = 6, MaximumLineLength = 60 }
      };

      ErrorsContainer.AddErrorGroup("Title");
      ErrorsContainer.AddErrorGroup(nameof(HcpName));
      ErrorsContainer.AddErrorGroup(nameof(DepartmentName));
      ErrorsContainer.AddErrorGroup(nameof(Address));
    }


    /// <summary>
    /// FromDTO uses this factory so that every loaded template gets its constructor dependencies
    /// injected.
    /// </summary>
    [ImportingFactory]
    public delegate PrintTemplateViewModel Factory();

    public static PrintTemplateViewModel FromDTO(PrintTemplateDto dto, Factory printTemplateViewModelFactory)
    {
      var vm = printTemplateViewModelFactory.Invoke();
      vm.Id = dto.Id;
      vm.Address = dto.Address;
      vm.DepartmentName = dto.DepartmentName;
      vm.HasTableOfContents = dto.HasTableOfContents;
      vm.HcpName = dto.HcpName;
      vm.ImageSerialized = dto.ImageSerialized;
      // A plain enum cast: the stored integer is converted without a range check.
      vm.LogoAlignment = (HorizontalAlignment)dto.LogoAlignment;
      vm.TemplateName = dto.TemplateName;
      // This must run after all the setters above, because each of them sets IsChanged to true.
      vm.SetChanged(false);
      return vm;
    }

    public static PrintTemplateDto ToDTO(PrintTemplateViewModel vm)
    {
      return new PrintTemplateDto
      {
        Id = vm.Id,
        Address = vm.Address,
        DepartmentName = vm.DepartmentName,
        HasTableOfContents = vm.HasTableOfContents,
        HcpName = vm.HcpName,
        ImageSerialized = vm.ImageSerialized,
        LogoAlignment = (int)vm.LogoAlignment,
        TemplateName = vm.TemplateName
      };
    }
  }
}
