/*
 * Wraps a WPF Window behind the IPhoenixWindow interface and forwards every property, event and
 * method straight to the wrapped window. The wrapped window is fixed at construction and cannot be
 * null. AsWindow exposes the raw WPF object, and the Owner setter uses it to unwrap whatever owner
 * it is given.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    internal class PhoenixWindowAdapter : IPhoenixWindow
    {
        private readonly Window target;

        internal PhoenixWindowAdapter(Window target)
        {
            if (target is null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            this.target = target;
        }

        public Window AsWindow => this.target;

        public IPhoenixWindow Owner
        {
            get
            {
                // An owner that already implements IPhoenixWindow is returned as it is. Any other
                // owner gets a fresh adapter on each read, so two reads need not return the same
                // instance.
                if (this.target.Owner is null)
                {
                    return null;
                }

                if (this.target.Owner is IPhoenixWindow phoenixWindow)
                {
                    return phoenixWindow;
                }

                return new PhoenixWindowAdapter(this.target.Owner);
            }

            // Assigning null clears the owner, because the null-conditional passes null on to
            // Window.Owner.
            set => this.target.Owner = value?.AsWindow;
        }

        public object DataContext
        {
            get => this.target.DataContext;
            set => this.target.DataContext = value;
        }

        public object Content
        {
            get => this.target.Content;
            set => this.target.Content = value;
        }

        public WindowState WindowState
        {
            get => this.target.WindowState;
            set => this.target.WindowState = value;
        }

        public double Opacity
        {
            get => this.target.Opacity;
            set => this.target.Opacity = value;
        }

        public double Top
        {
            get => this.target.Top;
            set => this.target.Top = value;
        }

        public double Left
        {
            get => this.target.Left;
            set => this.target.Left = value;
        }

        public double ActualHeight => this.target.ActualHeight;

        public double ActualWidth => this.target.ActualWidth;

        public ResourceDictionary Resources
        {
            get => this.target.Resources;
            set => this.target.Resources = value;
        }

        public Dispatcher Dispatcher => this.target.Dispatcher;

        /// <summary>
        /// Event accessors attach handlers directly to the wrapped window, so the sender seen by a
        /// handler is the Window, not this adapter.
        /// </summary>
        public event EventHandler Closed
        {
            add => this.target.Closed += value;
            remove => this.target.Closed -= value;
        }

        public event EventHandler ContentRendered
        {
            add => this.target.ContentRendered += value;
            remove => this.target.ContentRendered -= value;
        }

        public event SizeChangedEventHandler SizeChanged
        {
            add => this.target.SizeChanged += value;
            remove => this.target.SizeChanged -= value;
        }

        public event EventHandler SourceInitialized
        {
            add => this.target.SourceInitialized += value;
            remove => this.target.SourceInitialized -= value;
        }

        /// <summary>
        /// ShowDialog blocks until the window closes and then returns its dialog result.
        /// </summary>
        public bool? ShowDialog() => this.target.ShowDialog();

        public void Show() => this.target.Show();

        public bool Activate() => this.target.Activate();

        public void Close() => this.target.Close();
    }
}
