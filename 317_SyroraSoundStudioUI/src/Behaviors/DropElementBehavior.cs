/*
 * Attached properties that make a UIElement a drop target and pass its drag events on to ICommands
 * from the view model. Setting AllowDrop to true hooks the four drag handlers and copies the value
 * to the element's own AllowDrop; setting it to false unhooks them. Each handler reacts only to
 * data in the format stored in Format on that element. DragLeave raises the FinalLeave flag and
 * defers the leave command until the dispatcher is idle. A DragEnter that arrives before then
 * clears the flag instead, so a leave followed at once by an enter fires neither command. DragOver
 * writes a size-normalized pointer position to Location, and Drop runs DropCommand only when it
 * can execute.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Syrora.SoundStudio.UI.Behaviors {

	public static class DropElementBehavior {

		/// <summary>
		/// Defaults to false; each real change of value hooks or unhooks the drag handlers through
		/// OnAllowDropChanged.
		/// </summary>
		public static readonly DependencyProperty AllowDropProperty =
			DependencyProperty.RegisterAttached( "AllowDrop",
				typeof( bool ),
				typeof( DropElementBehavior ),
				new PropertyMetadata( false, OnAllowDropChanged ) );


		public static readonly DependencyProperty DragEnterCommandProperty = DependencyProperty.RegisterAttached( "DragEnterCommand", typeof( ICommand ), typeof( DropElementBehavior ) );

		public static readonly DependencyProperty DragLeaveCommandProperty = DependencyProperty.RegisterAttached( "DragLeaveCommand", typeof( ICommand ), typeof( DropElementBehavior ) );

		public static readonly DependencyProperty DragOverCommandProperty = DependencyProperty.RegisterAttached( "DragOverCommand", typeof( ICommand ), typeof( DropElementBehavior ) );

		/// <summary>
		/// Per-element flag that is true from a DragLeave until either the next DragEnter or the
		/// deferred DoFinalLeave clears it.
		/// </summary>
		public static readonly DependencyProperty FinalLeaveProperty = DependencyProperty.RegisterAttached( "FinalLeave", typeof( bool ), typeof( DropElementBehavior ) );


		/// <summary>
		/// Holds the payload captured on DragEnter, which DoFinalLeave later passes to
		/// DragLeaveCommand; it binds two-way, so the view model also sees it.
		/// </summary>
		public static readonly DependencyProperty DataProperty =
			DependencyProperty.RegisterAttached( "Data", typeof( object ), typeof( DropElementBehavior ),
				new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );

		/// <summary>
		/// Effects reported to the drag source on DragOver and after a successful Drop; the default
		/// is All.
		/// </summary>
		public static readonly DependencyProperty DragDropEffectsProperty = DependencyProperty.RegisterAttached( "DropElementBehavior", typeof( DragDropEffects ), typeof( DropElementBehavior ), new PropertyMetadata( DragDropEffects.All ) );

		public static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached( "DropCommand", typeof( ICommand ), typeof( DropElementBehavior ), new PropertyMetadata( null ) );

		public static readonly DependencyProperty FormatProperty = DependencyProperty.RegisterAttached( "Format", typeof( string ), typeof( DropElementBehavior ), new PropertyMetadata( null ) );

		/// <summary>
		/// Pointer position as fractions of the element's size, written on each accepted DragOver;
		/// binds two-way.
		/// </summary>
		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.RegisterAttached( "Location",
				typeof( Point ),
				typeof( DropElementBehavior ),
				new FrameworkPropertyMetadata( new Point( 0.0, 0.0 ),
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );

		public static bool GetAllowDrop( UIElement obj ) {
			return (bool)obj.GetValue( AllowDropProperty );
		}
		public static object GetData( UIElement obj ) {
			return obj.GetValue( DataProperty );
		}

		public static ICommand GetDragEnterCommand( UIElement obj ) {
			return obj.GetValue( DragEnterCommandProperty ) as ICommand;
		}

		public static void SetDragEnterCommand( UIElement obj, ICommand value ) {
			obj.SetValue( DragEnterCommandProperty, value );
		}

		public static ICommand GetDragLeaveCommand( UIElement obj ) {
			return obj.GetValue( DragLeaveCommandProperty ) as ICommand;
		}

		public static void SetDragLeaveCommand( UIElement obj, ICommand value ) {
			obj.SetValue( DragLeaveCommandProperty, value );
		}

		public static ICommand GetDragOverCommand( UIElement obj ) {
			return obj.GetValue( DragOverCommandProperty ) as ICommand;
		}

		public static void SetDragOverCommand( UIElement obj, ICommand value ) {
			obj.SetValue( DragOverCommandProperty, value );
		}

		public static DragDropEffects GetDragDropEffects( UIElement obj ) {
			return (DragDropEffects)obj.GetValue( DragDropEffectsProperty );
		}

		public static ICommand GetDropCommand( UIElement obj ) {
			return (ICommand)obj.GetValue( DropCommandProperty );
		}

		public static string GetFormat( UIElement obj ) {
			return (string)obj.GetValue( FormatProperty );
		}

		public static Point GetLocation( UIElement obj ) {
			return (Point)obj.GetValue( LocationProperty );
		}

		public static void SetAllowDrop( UIElement obj, bool value ) {
			obj.SetValue( AllowDropProperty, value );
		}

		public static void SetData( UIElement obj, object value ) {
			obj.SetValue( DataProperty, value );
		}

		public static void SetDragDropEffects( UIElement obj, DragDropEffects value ) {
			obj.SetValue( DragDropEffectsProperty, value );
		}

		public static void SetDropCommand( UIElement obj, ICommand value ) {
			obj.SetValue( DropCommandProperty, value );
		}

		public static void SetFormat( UIElement obj, string value ) {
			obj.SetValue( FormatProperty, value );
		}

		public static void SetLocation( UIElement obj, Point value ) {
			obj.SetValue( LocationProperty, value );
		}


		/// <summary>
		/// WPF calls this only when the value actually changes, so handlers are never hooked twice.
		/// The element's own AllowDrop must also be true, because WPF raises drag events only on
		/// elements that allow dropping.
		/// </summary>
		static void OnAllowDropChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
			UIElement elem = (UIElement)d;
			var allow = (bool)e.NewValue;
			if ( allow ) {
				elem.DragOver += OnDragOver;
				elem.DragEnter += OnDragEnter;
				elem.DragLeave += OnDragLeave;
				elem.Drop += OnDrop;
			}
			else {
				elem.DragEnter -= OnDragEnter;
				elem.DragOver -= OnDragOver;
				elem.DragLeave -= OnDragLeave;
				elem.Drop -= OnDrop;
			}

			if ( elem.AllowDrop != allow ) {
				elem.AllowDrop = allow;
			}
		}

		static void OnDragEnter( object sender, DragEventArgs e ) {
			UIElement elem = (UIElement)sender;

			string format = GetFormat( elem );

			// The flag is read and then reset, so a pending DoFinalLeave finds it false and does
			// nothing.
			var finalLeave = (bool)elem.GetValue( FinalLeaveProperty );
			elem.SetValue( FinalLeaveProperty, false );
			// this fixes occasional drag flickering
			if ( finalLeave ) {
				// This enter only cancels the pending leave: the enter command and Data are left
				// untouched, and Handled is not set on this path.
				return;
			}

			if ( e.Data.GetDataPresent( format ) ) {
				object data = e.Data.GetData( format );

				ICommand cmd = GetDragEnterCommand( elem );
				// The enter command needs non-null data, yet Data below is stored even when it is
				// null.
				if ( data != null && cmd != null ) {
					cmd.Execute( data );
				}

				// we have to set data property manually for some reason, 
				// (also it's not that often needed actually)
				elem.SetValue( DataProperty, data );
			}

			// The event is marked handled even when the format is absent.
			e.Handled = true;
		}

		static void OnDragLeave( object sender, DragEventArgs e ) {
			UIElement elem = (UIElement)sender;

			string format = GetFormat( elem );
			if ( e.Data.GetDataPresent( format ) ) {
				// it's windows who sends a whole bunch of DragLeave events,
				// so we do actual leave check a bit later
				elem.SetValue( FinalLeaveProperty, true );
				// ApplicationIdle priority lets any queued DragEnter run first and clear the flag.
				elem.Dispatcher.BeginInvoke( DispatcherPriority.ApplicationIdle, new Action<object>( DoFinalLeave ), elem );

				e.Handled = true;
			}
		}

		static void OnDragOver( object sender, DragEventArgs e ) {
			FrameworkElement elem = (FrameworkElement)sender;

			string format = GetFormat( elem );
			// The default is None, so the cursor shows no-drop unless the format matches and the
			// data is non-null.
			e.Effects = DragDropEffects.None;
			if ( e.Data.GetDataPresent( format ) ) {
				object data = e.Data.GetData( format );
				if ( data != null ) {
					ICommand cmd = GetDragOverCommand( elem );
					cmd?.Execute( data );

					e.Effects = DropElementBehavior.GetDragDropEffects( elem );
					Point p = e.GetPosition( elem );
					// to normalize, needed in ViewModel
					p = new Point( p.X / elem.ActualWidth, p.Y / elem.ActualHeight );
					SetLocation( elem, p );
				}
			}
		}

		/// <summary>
		/// Runs once the dispatcher is idle. If the flag is still set, no DragEnter came in
		/// between, so the leave command gets the Data from the last enter and the flag is cleared.
		/// </summary>
		static void DoFinalLeave( object paramenter ) {
			UIElement elem = (UIElement)paramenter;
			if ( (bool)elem.GetValue( FinalLeaveProperty ) ) {
				GetDragLeaveCommand( elem )?.Execute( GetData( elem ) );
				elem.SetValue( FinalLeaveProperty, false );
			}
		}

		/// <summary>
		/// Needs both the format and non-null data. If CanExecute fails, nothing runs and Effects
		/// keeps whatever WPF supplied.
		/// </summary>
		static void OnDrop( object sender, DragEventArgs e ) {
			UIElement elem = (UIElement)sender;

			string format = GetFormat( elem );
			if ( e.Data.GetDataPresent( format ) == false ) {
				return;
			}

			object data = e.Data.GetData( format );
			if ( data == null ) {
				return;
			}

			ICommand dropCmd = GetDropCommand( elem );
			if ( dropCmd?.CanExecute( data ) == true ) {
				dropCmd.Execute( data );
				e.Effects = DropElementBehavior.GetDragDropEffects( elem );
			}
		}
	}
}
