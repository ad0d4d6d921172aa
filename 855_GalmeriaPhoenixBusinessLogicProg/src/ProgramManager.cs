namespace Galmeria.Phoenix.BusinessLogic.ProgramManager
{
	using System;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
	using Galmeria.Phoenix.BusinessLogic.SessionStorage;
	using Galmeria.Phoenix.Composition;

	/// <summary>
	/// The program manager of the business logic: a single shared instance serves all sessions; the session is read
	/// from session storage and the program engine answers from it. The application's cached layer wraps it through
	/// the "Implementation" export.
	/// </summary>
	[Export("Implementation", typeof(IProgramManager), IsSingleton = true)]
	public sealed class ProgramManager : IProgramManager, ILoggable
	{
		private readonly Lazy<ISessionStorage> sessionStorage;
		private readonly Lazy<IProgramEngine> programEngine;

		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public ProgramManager(Lazy<ISessionStorage> sessionStorage,
			Lazy<IProgramEngine> programEngine,
			[Instance(IsOptional = true)] ILogging<ProgramManager> logging = null)
		{
			this.sessionStorage = sessionStorage;
			this.programEngine = programEngine;
			this.Logging = logging;
		}

		/// <summary>
		/// The program slot that is active in the session (None when the session is not there).
		/// </summary>
		public ProgramSlot GetActiveProgram(string fittingSessionId)
		{
			SessionData session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
			if (session == null)
			{
				this.Log().Error("GetActiveProgram: Session data for fittingSessionId:<{0}> is null", fittingSessionId);
				return ProgramSlot.None;
			}

			return this.programEngine.Value.GetActiveProgram(session);
		}
	}
}
