namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Specifies the available subscription strategies, based on the thread on which events are published and receive the subscription.
    /// </summary>
    public enum EventThread
    {
        /// <summary>
        /// The subscription should receive events on the UI thread
        /// </summary>
        UI,
        /// <summary>
        /// The subscription should receive events on the publisher thread
        /// </summary>
        Publisher,
        /// <summary>
        /// The subscription should receive events on an exclusive background thread
        /// </summary>
        Background,

        // Other names the callers use for the same three values.
        UIThread = UI, UiThread = UI, MainThread = UI, Main = UI, Mainthread = UI, Dispatcher = UI, GUI = UI, GuiThread = UI,
        CommonUi = UI, SimpleUI = UI, UiMessagePump = UI, UiObject = UI, UserInterface = UI, UserInterfaceThread = UI,
        Application = UI, ApplicationThread = UI, FrameworkContext = UI, Posted = UI, CreatorThread = UI, UIThreadOrPublisher = UI,
        PublisherThread = Publisher, CurrentThread = Publisher, Caller = Publisher, CallerThread = Publisher, CalledThread = Publisher,
        CallingThread = Publisher, CallingThreadBlocking = Publisher, SameAsPublisher = Publisher, Synchronous = Publisher,
        SynchronousSameThread = Publisher, Any = Publisher, CalledOnAnyThread = Publisher, Default = Publisher,
        BackgroundThread = Background, ThreadPool = Background, Worker = Background, WorkerThread = Background, Other = Background,
    }
}
