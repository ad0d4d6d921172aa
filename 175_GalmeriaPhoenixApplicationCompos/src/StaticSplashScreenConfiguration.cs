using DryIoc;

using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.Composition
{
	/// <summary>
	/// The registrations of static splash screen components.
	/// </summary>
	public sealed class StaticSplashScreenConfiguration
	{
		/// <summary>
		/// Registers the static splash screen components.
		/// </summary>
		/// <param name="builder">A reference to the registrator.</param>
		public void RegisterExports(IRegistrator builder)
		{
			// Register start SW
			builder.Register(typeof(ISplashScreenSettingsFile),
							DelegateFactory.Of(
								r => new SplashScreenSettingsFile()
									,
									Reuse.Singleton
								));

			// The storage resolves the settings file from the container instead of creating its
			// own, so with singleton reuse it shares the one file instance registered above.
			builder.Register(typeof(ISplashScreenSettingsStorage),
							DelegateFactory.Of(
								r => new SplashScreenSettingsStorage(
												r.Resolve<ISplashScreenSettingsFile>())
									,
									Reuse.Singleton
								));

			// Registered as a singleton like the splash screen components, so every resolve of
			// IPhoenixVersion returns the same instance.
			builder.Register(typeof(IPhoenixVersion),
							DelegateFactory.Of(
								r => new PhoenixVersion()
									,
									Reuse.Singleton
								));

		}
	}
}
