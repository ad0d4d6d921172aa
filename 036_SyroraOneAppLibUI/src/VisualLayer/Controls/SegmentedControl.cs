using System.Collections;
using System.Reactive.Linq;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Converters;
using Syrora.OneApp.Lib.UI.VisualLayer.Extensions;
using Syrora.OneApp.Lib.UI.VisualLayer.Touch;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class SegmentedControl : Grid
{
  // A default animation duration to eventually use for any animations when toggling between selected segments
  private const uint FullSelectionChangeAnimationDuration = 250;

  [BindableProperty(typeof(IEnumerable), BindingMode = BindingMode.OneWay, OnPropertyChanged = nameof(OnSegmentsSourcePropertyChanged))]
  public static readonly BindableProperty SegmentsSourceProperty;

  [BindableProperty(typeof(object), BindingMode = BindingMode.TwoWay)]
  public static readonly BindableProperty SelectedSegmentProperty;

  [BindableProperty(typeof(Color))]
  public static readonly BindableProperty TextUnselectedColorProperty;

  [BindableProperty(typeof(Color))]
  public static readonly BindableProperty TextSelectedColorProperty;

  [BindableProperty(typeof(Style))]
  public static readonly BindableProperty TextBaseStyleProperty;

  [BindableProperty(typeof(Color))]
  public static readonly BindableProperty PointerNormalColorProperty;

  [BindableProperty(typeof(Color))]
  public static readonly BindableProperty PointerPressedColorProperty;

  [BindableProperty(typeof(Color))]
  public static readonly BindableProperty BackgroundNormalColorProperty;

  [BindableProperty(typeof(Color))]
  public static readonly BindableProperty BackgroundPressedColorProperty;

  [BindableProperty(typeof(Color))]
  public static readonly BindableProperty BorderColorProperty;

  [BindableProperty(typeof(int), BindingMode = BindingMode.OneTime, OnPropertyChanged = nameof(OnCornerRadiusPropertyChanged))]
  public static readonly BindableProperty CornerRadiusProperty;

  [BindableProperty(typeof(string), BindingMode = BindingMode.OneTime)]
  public static readonly BindableProperty FontUnselectedFamilyProperty;

  [BindableProperty(typeof(string), BindingMode = BindingMode.OneTime)]
  public static readonly BindableProperty FontSelectedFamilyProperty;

  [BindableProperty(typeof(int), BindingMode = BindingMode.OneTime, OnPropertyChanged = nameof(OnPreCreatedSegmentsPropertyChanged))]
  public static readonly BindableProperty PreCreatedSegmentsCountProperty;
  
  // A value converter which can convert a segment object to a human readable string, notice that this converter is invoked for each segment
  public IValueConverter? SegmentNameBindingConverter { get; set; }
  
  // A property path on each segment to use for reading a human readable string for the segment
  public string SegmentNameBindingPropertyName { get; set; } = ".";

  // The outer border of the control, drawing the outline around the control items
  private Border OuterBorder { get; }
  
  // A pointer visibly indicating where the currently selected segment is located, also used to perform gestures to dynamically change the selected segment
  private VisualElement Pointer { get; }
  
  // An inner border in the pointer to display a stroke around the pointer, thus visibly separating the pointer from the outer border
  private Border PointerBorder { get; }
  
  // Keeps track of all the segments, that is the actual controls per segment, such as one or more pre-created segments, but also any further created segments
  private readonly IList<VisualElement> _segments = new List<VisualElement>();
  
  // A layer, covering the pointer and outher border, in order to perform simple continuous gestures
  private BoxView GesturesLayer { get; }

  // Specific pan/tap gestures and a general touch-behavior to be added to the gestures layer
  private readonly PanGestureRecognizer _panGesture = new();
  private readonly TapGestureRecognizer _tapGesture = new();
  private readonly TouchBehavior _touchBehavior = new();
  
  // The number of visible segments, used as a cursor inside the _segments collection, but also to differentiate between pre-created and visible controls
  private int _visibleSegmentsCount;

  // Flag indicating if gestures should be allowed or not, such as to ignore them when there are no segments to manipulate, and thus no host of the pointer/outer border either
  private bool _gesturesEnabled;
  
  // For a given pan-gesture, keeps track of where the pan started in relation to the pointer position, basically snapshotting the pointer TranslationX on pan start
  private double _startTranslation;

  // Keep track of the ManageableScrollView scrollable state, when this SegmentedControl is located there
  private bool _initialScrollState;
  
  public SegmentedControl()
  {
    HeightRequest = 40;
    OuterBorder = CreateOuterBorder();
    (Pointer, PointerBorder) = CreatePointer();
    GesturesLayer = CreateGestureLayer();
    
    Add(OuterBorder);
    Add(Pointer);
    Add(GesturesLayer);
  }

  private static void OnSegmentsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
  {
    if (bindable is SegmentedControl segmentedControl)
    {
      segmentedControl.UpdateSegments();
    }
  }

  private static void OnPreCreatedSegmentsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
  {
    if (bindable is SegmentedControl segmentedControl)
    {
      segmentedControl.PreCreateSegments();
    }
  }

  // Applies the corner radius to both the outer border and the pointer border
  private static void OnCornerRadiusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
  {
    if (bindable is not SegmentedControl segmentedControl || newValue is not int cornerRadius)
    {
      return;
    }

    // Both shapes get the same radius so the pointer follows the outer border's rounding.
    segmentedControl.OuterBorder.StrokeShape = new RoundRectangle { CornerRadius = new Microsoft.Maui.CornerRadius(cornerRadius) };
    segmentedControl.PointerBorder.StrokeShape = new RoundRectangle { CornerRadius = new Microsoft.Maui.CornerRadius(cornerRadius) };
  }

  // The border which actually draws the outer border in the control
  private Border CreateOuterBorder()
  {
    var outerBorder = new Border
    {
      StrokeThickness = 1,
      ZIndex = 0
    };

    outerBorder.SetBinding(Border.StrokeProperty, new Binding(nameof(BorderColor), source: this));
    VisualStateManager.SetVisualStateGroups(outerBorder, CreateOuterBorderVisualStates());
    
    return outerBorder;
  }

  private VisualStateGroupList CreateOuterBorderVisualStates()
  {
    var visualStateGroupList = new VisualStateGroupList();
    var commonStatesGroup = new VisualStateGroup
    {
      Name = "OneAppCommonStates",
      States =
      {
        new VisualState
        {
          Name = "Normal",
          Setters =
          {
            new Setter
            {
              Property = BackgroundColorProperty,
              Value = new Binding(nameof(BackgroundNormalColor), source: this)
            }
          }
        },
        new VisualState
        {
          Name = "Pressed",
          Setters =
          {
            new Setter
            {
              Property = BackgroundColorProperty,
              Value = new Binding(nameof(BackgroundPressedColor), source: this)
            }
          }
        }
      }
    };

    visualStateGroupList.Add(commonStatesGroup);
    
    return visualStateGroupList;
  }

  // The control which contains the border which actually draws the pointer correctly in-between the outer border
  private (ContentView, Border) CreatePointer()
  {
    var pointerBorder = new Border
    {
      StrokeThickness = 0
    };

    var pointer = new ContentView
    {
      Content = pointerBorder,
      Padding = new Thickness(1),
      ZIndex = 1,
      Opacity = 0
    };

    VisualStateManager.SetVisualStateGroups(pointerBorder, CreatePointerVisualStates());
    StartFollowingSelectedSegment(pointer, this);

    return (pointer, pointerBorder);
  }

  private VisualStateGroupList CreatePointerVisualStates()
  {
    var visualStateGroupList = new VisualStateGroupList();
    var commonStatesGroup = new VisualStateGroup
    {
      Name = "OneAppCommonStates",
      States =
      {
        new VisualState
        {
          Name = "Normal",
          Setters =
          {
            new Setter
            {
              Property = BackgroundColorProperty,
              Value = new Binding(nameof(PointerNormalColor), source: this)
            }
          }
        },
        new VisualState
        {
          Name = "Pressed",
          Setters =
          {
            new Setter
            {
              Property = BackgroundColorProperty,
              Value = new Binding(nameof(PointerPressedColor), source: this)
            }
          }
        }
      }
    };
    
    visualStateGroupList.Add(commonStatesGroup);
    
    return visualStateGroupList;
  }
  
  private static void StartFollowingSelectedSegment(VisualElement pointer, SegmentedControl segmentedControl)
  {
    // Widths of zero are filtered out, so the pointer is only positioned once both the pointer and
    // the control have been laid out.
    pointer.WhenAnyValue(p => p.Width)
      .ObserveOn(RxApp.TaskpoolScheduler)
      .Where(width => width > 0.0)
      .CombineLatest(
        segmentedControl.WhenAnyValue(sc => sc.SelectedSegment, sc => sc.SegmentsSource, sc => sc.Width)
          .Where(t => t.Item3 > 0.0),
        (pointerWidth, scProps) => new
        {
          PointerWidth = pointerWidth,
          SelectedSegment = scProps.Item1,
          SegmentsSource = scProps.Item2,
          TotalWidth = scProps.Item3
        })
      .Subscribe(t => UpdatePointer(pointer, t.SelectedSegment, t.PointerWidth, t.SegmentsSource, t.TotalWidth));
  }
  
  // The pointer is one segment wide and sits over the selected segment; with no selected segment it is hidden.
  private static void UpdatePointer(VisualElement pointer, object? selectedSegment, double pointerWidth, IEnumerable? segmentsSource, double totalWidth)
  {
    var index = GetSegmentsSourceAsList(segmentsSource).FindIndex(i => i.Equals(selectedSegment));
    if (index < 0)
    {
      HidePointer(pointer);
      return;
    }

    ShowPointer(pointer);
    TranslatePointerTo(pointer, index * pointerWidth, totalWidth);
  }

  // Adjust (translate) the pointer position to the specified newTranslationX, also performing a proportional animation based on any displacement
  private static void TranslatePointerTo(VisualElement pointer, double newTranslationX, double totalWidth)
  {
    var displacement = Math.Abs(pointer.TranslationX - newTranslationX);
    if (displacement == 0)
    {
      return;
    }

    // This is the travel from the first slot to the last. The duration is scaled by the share of
    // that travel, e.g. moving 100 of 200 units takes 125 ms. When the distance is zero the method
    // returns early, which avoids dividing by zero.
    var totalDisplacement = totalWidth - pointer.Width;
    if (totalDisplacement == 0)
    {
      return;
    }

    var percent = displacement / totalDisplacement;
    
    // TranslateTo must run on the main thread, and the observable chains that call this method run
    // on the task pool scheduler.
    MainThread.BeginInvokeOnMainThread(() => pointer.TranslateTo(newTranslationX, 0, (uint) (FullSelectionChangeAnimationDuration * percent), Easing.CubicOut));
  }

  // Override translation and opacity to get the pointer(s) out of the way when scrolling, for example when a previous segment control is hidden
  private static void HidePointer(VisualElement pointer)
  {
    // Opacity and translation belong to the UI, so they are changed on the main thread.
    MainThread.BeginInvokeOnMainThread(() =>
    {
      pointer.Opacity = 0;
      pointer.TranslationX = 0;
    });
  }
  
  // Do not necessarily need to revert translation, but do need to restore opacity, eg doing the opposite of HidePointer
  private static void ShowPointer(VisualElement pointer)
  {
    MainThread.BeginInvokeOnMainThread(() => pointer.Opacity = 1);
  }

  private BoxView CreateGestureLayer()
  {
    // The layer has the highest ZIndex, above the border, the pointer and the Labels, so it
    // receives all touches.
    var layer = new BoxView
    {
      ZIndex = 3
    };

    _panGesture.PanUpdated += OnPanUpdated;
    _tapGesture.Tapped += OnTapped;

    _touchBehavior.ElementTouched += OnTouched;

    layer.GestureRecognizers.Add(_panGesture);
    layer.GestureRecognizers.Add(_tapGesture);
    layer.Behaviors.Add(_touchBehavior);
    return layer;
  }

  private void EnableGestures()
  {
    _gesturesEnabled = true;
  }

  private void DisableGestures()
  {
    _gesturesEnabled = false;
  }

  // Handler for when a TouchBehavior on the GestureLayer is active, such as for providing a visible indication when a segment is being touched
  private void OnTouched(object? sender, TouchedEventArgs e)
  {
    if (!_gesturesEnabled)
    {
      return;
    }
    
    // to calculate, for our equally wide segments, which segment is about to be touched (assuming further conditions on it)
    if (e.GetPosition?.Invoke(this) is not { } position)
    {
      return;
    }
    
    switch (e.TouchType)
    {
      case TouchType.Pressed:
      {
        // Each segment is as wide as the pointer, so dividing the touch X by the pointer width
        // gives the segment index, e.g. X 250 with width 100 is segment 2.
        var index = (int)(position.X / Pointer.Width);
        var segmentsList = GetSegmentsSourceAsList(SegmentsSource);
        var selectedIndex = segmentsList.FindIndex(i => i.Equals(SelectedSegment));

        if (selectedIndex == index)
        {
          VisualStateManager.GoToState(PointerBorder, "Pressed");
          VisualStateManager.GoToState(OuterBorder, "Normal");
        }
        else
        {
          VisualStateManager.GoToState(PointerBorder, "Normal");
          VisualStateManager.GoToState(OuterBorder, "Pressed");
        }
        break;
      }
      default:
      {
        // Always revert to normal state on release, as for any dragging according
        VisualStateManager.GoToState(PointerBorder, "Normal");
        VisualStateManager.GoToState(OuterBorder, "Normal");
        break;
      }
    }
  }
  
  // Handler for when a tap gesture is performed on the GestureLayer
  private void OnTapped(object? sender, TappedEventArgs e)
  {
    if (!_gesturesEnabled)
    {
      return;
    }
    
    // to calculate which segment is about to be selected (only works assuming for equally wide segments)
    if (e.GetPosition(this) is not { } position)
    {
      return;
    }
    
    var index = (int)(position.X / Pointer.Width);
    var segmentsList = GetSegmentsSourceAsList(SegmentsSource);

    // A tap past the last source item, for example on pre-created columns that are not in use,
    // selects nothing.
    if (segmentsList.Count <= index)
    {
      return;
    }
    
    var newSegment = segmentsList[index];
    SelectedSegment = newSegment;
  }
  
  // Handler for the pan gesture being active, such as for enabling dragging the selected segment/pointer between the other segments
  private void OnPanUpdated(object? sender, PanUpdatedEventArgs e)
  {
    if (!_gesturesEnabled)
    {
      return;
    }
    
    // Gestures and somewhat animation-heavy previous handling above in OnTouched means that we need to cancel any scheduled animations now and then
    Pointer.CancelAnimations();
    
    switch (e.StatusType)
    {
      case GestureStatus.Started:
      {
        DisableScroll();
        
        VisualStateManager.GoToState(PointerBorder, "Pressed");
        VisualStateManager.GoToState(OuterBorder, "Normal");
        
        // Snapshot where we are in relation to the pointer, as to not let adjust the pointer until first actual change in position (idea: not adjust if gesture is minor or tapping)
        _startTranslation = Pointer.TranslationX;
        break;
      }
      case GestureStatus.Running:
      {
        // Only adjust pointer translation while gesture is active/jumping around
        Pointer.TranslationX = Math.Clamp(_startTranslation + e.TotalX, 0, Width - Pointer.Width);
        break;
      }
      case GestureStatus.Canceled:
      case GestureStatus.Completed:
      {
        RevertScrollState();
        
        VisualStateManager.GoToState(PointerBorder, "Normal");
        VisualStateManager.GoToState(OuterBorder, "Normal");
        
        // When gesture ends, optionally snap the selected segment to the segment closest to the actual pointer position, also adjust pointer position at the same time
        var segmentsList = GetSegmentsSourceAsList(SegmentsSource);
        // Rounds to the nearest slot, e.g. a translation of 130 with a pointer width of 100 gives
        // index 1, while 160 gives index 2.
        var newSegmentIndex = (int)Math.Round(Pointer.TranslationX / Pointer.Width);

        // An index past the end of the source is ignored, which leaves the pointer wherever the
        // drag released it.
        if (segmentsList.Count > newSegmentIndex)
        {
          var newSegment = segmentsList[newSegmentIndex];
          // Setting the same segment again would raise no change and so never move the pointer, so
          // in that case it is animated back to its slot directly.
          if (newSegment.Equals(SelectedSegment))
          {
            TranslatePointerTo(Pointer, newSegmentIndex * Pointer.Width, Width);
          }
          else
          {
            SelectedSegment = newSegment;
          }
        }
        
        break;
      }
      default:
      {
        return;
      }
    }
  }
  
  private void DisableScroll()
  {
    if (this.FindParentOfType<ManageableScrollView>() is { } scrollView)
    {
      // The scroll state from before the drag is saved so it can be restored when the pan ends or
      // is cancelled.
      _initialScrollState = scrollView.IsScrollEnabled;
      scrollView.IsScrollEnabled = false;
    }
  }
  
  private void RevertScrollState()
  {
    if (this.FindParentOfType<ManageableScrollView>() is { } scrollView)
    {
      scrollView.IsScrollEnabled = _initialScrollState;
    }
  }

  // Invoked whenever PreCreatedSegmentsCount updates, keeps creating any further pre-created segments until _segments contains as many as set by PreCreatedSegmentsCount
  private void PreCreateSegments()
  {
    // This only ever adds Labels, so lowering PreCreatedSegmentsCount does not remove any that
    // were already created.
    for (var i = _segments.Count; i < PreCreatedSegmentsCount; i++)
    {
      // Pre-created Labels start with a null BindingContext and zero opacity, so they stay
      // invisible until UpdateSegments reuses them.
      var segment = CreateSegment(null, i);
      segment.Opacity = 0;
      _segments.Add(segment);
      this.Add((View)segment, i, 0);
    }
    
    // The border and the gesture layer span every column, including hidden pre-created ones.
    SetColumnSpan((BindableObject)OuterBorder, _segments.Count);
    SetColumnSpan((BindableObject)GesturesLayer, _segments.Count);
  }
  
  // Invoked whenever the segments source changes, update the visible _segments in this SegmentedControl to match the given segments source
  private void UpdateSegments()
  {
    var segments = GetSegmentsSourceAsList(SegmentsSource);
    
    // An empty or null source hides every segment and turns gestures off, but the Labels are kept
    // for reuse.
    if (segments.Count == 0)
    {
      RemoveAllSegments();
      return;
    }

    // 1) Update BindingContext on first through currently visible segments
    UpdateExistingSegments(segments);

    // 2) Reuse pre-created segments
    ReusePreCreatedSegments(segments);
    
    // 3) Create new segments
    AddNewSegment(segments);
    
    // 4) Hide segments no longer needed
    RemoveNotNeededSegments(segments);

    // 5) Store new outer border columnspan
    SetColumnSpan((BindableObject)OuterBorder, _segments.Count);
    SetColumnSpan((BindableObject)GesturesLayer, _segments.Count);
    
    // 6) Enable gestures
    EnableGestures();
  }

  // Keeps track of how many visible segments there should be in _segments
  private void RemoveNotNeededSegments(IReadOnlyList<object> segments)
  {
    // Cap to segments.Count as to not risk removing pre-created segments
    var maxCount = _visibleSegmentsCount;
    // Walks down from the last visible index to segments.Count, hiding each surplus segment; the
    // Labels stay in _segments and in the grid so a later, longer source can reuse them.
    for (var i = maxCount - 1; i >= segments.Count; i--)
    {
      var segment = _segments[i];
      segment.Opacity = 0;
      _visibleSegmentsCount--;
    }
  }

  // Keeps track of how many visible segments there should be in _segments
  private void AddNewSegment(IReadOnlyList<object> segments)
  {
    for (var i = _segments.Count /* Skip existing entries */; i < segments.Count; i++)
    {
      var context = segments[i];
      var segment = CreateSegment(context, i);
      _segments.Add(segment);
      _visibleSegmentsCount++;
      this.Add((View)segment, i, 0);
    }
  }

  private void ReusePreCreatedSegments(IReadOnlyList<object> segments)
  {
    // Note: We update from _visibleSegmentsCount and not segments.Count because we want to continue at the end of the current list of visible segments (if any)
    for (var i = _visibleSegmentsCount; i < segments.Count && i < _segments.Count; i++)
    {
      var context = segments[i];
      var segment = _segments[i];

      // Adds at most one star column per reused segment, so columns are only added until the count
      // matches the source; all columns being star-sized is what makes every segment equally wide.
      if (ColumnDefinitions.Count < segments.Count)
      {
        ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
      }
      
      segment.BindingContext = context;
      segment.SetBinding(
        Label.TextProperty, 
        SegmentNameBindingPropertyName, 
        converter: SegmentNameBindingConverter);
      segment.Opacity = 1;
      _visibleSegmentsCount++;
    }
  }

  private void UpdateExistingSegments(IReadOnlyList<object> segments)
  {
    // Only the first _visibleSegmentsCount controls are rebound here; the range past them is
    // handled by the reuse and creation steps that follow, so these steps must run in this order.
    for (var i = 0; i < _visibleSegmentsCount && i < segments.Count; i++)
    {
      var segment = _segments[i];
      
      segment.BindingContext = segments[i];
    }
  }

  private void RemoveAllSegments()
  {
    DisableGestures();
    
    // Resetting the counter to zero makes the next UpdateSegments rebind every existing Label
    // through the reuse step.
    _visibleSegmentsCount = 0;
    foreach (var segment in _segments)
    {
      segment.Opacity = 0;
    }
  }

  // Create one single segment, that is, in practice, a Label with all necessary text styling, but no BindingContext, hidden until UpdateSegments is invoked
  private VisualElement CreateSegment(object? context, int column)
  {
    var segment = new Label
    {
      BindingContext = context,
      HorizontalTextAlignment = TextAlignment.Center,
      VerticalTextAlignment = TextAlignment.Center,
      LineBreakMode = LineBreakMode.TailTruncation,
      Padding = new Thickness(8, 0),
      ZIndex = 2
    };

    segment.SetBinding(
      Label.TextProperty, 
      SegmentNameBindingPropertyName, 
      converter: SegmentNameBindingConverter);
    segment.SetBinding(VisualElement.StyleProperty, new Binding(nameof(TextBaseStyle), source: this));
    StartUpdatingSegmentFontFamily(segment, this);
    StartUpdatingSegmentTextColor(column, segment, Pointer, this);
    
    return segment;
  }

  private static void StartUpdatingSegmentFontFamily(Label segment, SegmentedControl segmentedControl)
  {
    segment
      .WhenAnyValue(s => s.BindingContext)
      .ObserveOn(RxApp.TaskpoolScheduler)
      .CombineLatest(
        segmentedControl.WhenAnyValue(sc => sc.SelectedSegment, sc => sc.FontUnselectedFamily, sc => sc.FontSelectedFamily, sc => sc.Width)
          .Where(t => t.Item2 != null && t.Item3 != null && t.Item4 > 0),
        (bindingContext, scProps) => new {
          BindingContext = bindingContext,
          SelectedSegment = scProps.Item1,
          FontUnselectedFamily = scProps.Item2,
          FontSelectedFamily = scProps.Item3
        })
      .Subscribe(t => UpdateSegmentFontFamily(segment, t.SelectedSegment, t.FontUnselectedFamily, t.FontSelectedFamily));
  }
  
  private static void UpdateSegmentFontFamily(Label segment, object? selectedSegment, string unselectedFamily, string selectedFamily)
  {
    // A null selection counts as not selected, so every segment then uses the unselected font.
    var isSelected = selectedSegment is not null && selectedSegment.Equals(segment.BindingContext);
    MainThread.BeginInvokeOnMainThread(() => segment.FontFamily = isSelected ? selectedFamily : unselectedFamily);
  }
  
  private static void StartUpdatingSegmentTextColor(int column, Label segment, VisualElement pointer, SegmentedControl segmentedControl)
  {
    // Each segment listens to the pointer on its own, so its text color follows the pointer during
    // drags as well as during animations.
    pointer.WhenAnyValue(p => p.TranslationX, p => p.Opacity, p => p.Width)
      .ObserveOn(RxApp.TaskpoolScheduler)
      .CombineLatest(
        segmentedControl.WhenAnyValue(
          sc => sc.TextUnselectedColor, 
          sc => sc.TextSelectedColor),
        (pointerProps, textColors) => new
        {
          PointerWidth = pointerProps.Item3,
          PointerTranslation = pointerProps.Item1,
          PointerOpacity = pointerProps.Item2,
          TextUnselectedColor = textColors.Item1,
          TextSelectedColor = textColors.Item2,
        })
      .Where(t => t.TextUnselectedColor != null! && t.TextSelectedColor != null!)
      .Subscribe(t =>
      {
        // This re-checks the condition from the Where above, inside the subscriber.
        if (t.TextUnselectedColor != null! && t.TextSelectedColor != null!)
        {
          UpdateSegmentTextColor(column, segment, t.PointerWidth, t.PointerTranslation, t.TextUnselectedColor, t.TextSelectedColor);
        }
      });
  }

  // Look at the pointer position and width in order to determine how much the segment of column overlaps the pointer,
  // and update the segment text color to an gradient between the unselected and selected colors
  private static void UpdateSegmentTextColor(int column, Label segment, double pointerWidth, double pointerTranslation,
    Color unselectedColor, Color selectedColor)
  {
    var overlap = CalculateSegmentPartOverlapByPointer(column, pointerWidth, pointerTranslation);
    var color = unselectedColor.MixWith(selectedColor, overlap);
    MainThread.BeginInvokeOnMainThread(() => segment.TextColor = color);
  }

  // Determine how much of the segment element column in all visible segments overlaps the pointer on horizontal x-axis, returning 0 for no overlap and 1 for full overlap
  private static double CalculateSegmentPartOverlapByPointer(int column, double pointerWidth, double pointerTranslation)
  {
    // Segment bounds
    var segmentWidth = pointerWidth;
    // The segment width is taken to be the pointer width, which only holds while all segments are
    // equally wide.
    var segmentLeft = column * segmentWidth;
    var segmentRight = segmentLeft + segmentWidth;

    // Pointer bounds
    var pointerLeft = pointerTranslation;
    var pointerRight = pointerLeft + pointerWidth;

    // Calculate overlap width
    var overlapLeft = Math.Max(segmentLeft, pointerLeft);
    var overlapRight = Math.Min(segmentRight, pointerRight);
    
    // No overlap
    if (overlapLeft >= overlapRight)
    {
      return 0.0;
    }
    
    // Pixels overlapping
    var overlapWidth = overlapRight - overlapLeft; 

    // The ratio is taken against the segment width, so the result lies between 0 and 1, and a
    // pointer that fully covers the segment gives 1.
    var percent = Math.Min(overlapWidth / segmentWidth, 1);
    return percent;
  }

  // Convert a given SegmentsSource collection to a standard (non-concurrent) List
  private static List<object> GetSegmentsSourceAsList(IEnumerable? segmentsSource)
  {
    // A null source becomes an empty list, and items are compared with Equals to find the
    // selection.
    return segmentsSource?.OfType<object>().ToList() ?? [];
  }
}
