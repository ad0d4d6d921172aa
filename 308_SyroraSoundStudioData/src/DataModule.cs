/*
 * Registers the assembly's components through the base module. It then maps IUnifiedDataRepository
 * to the repository held by the resolved IDataStorage, as one shared instance.
 */
using Autofac;
using Syrora.SoundStudio.Data.Repositories;
using Syrora.SoundStudio.Data.Storage;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data
{
	public sealed class DataModule : AutoRegisteringModule
	{
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);

			builder.Register(c => c.Resolve<IDataStorage>().UnifiedDataRepository).As<IUnifiedDataRepository>().SingleInstance();
		}
	}
}
