using DryIoc;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.ImplementationContracts;

/// <summary>
/// Extension methods that put table sets, repositories and migrations into the container under
/// shared service types.
/// </summary>
public static class RegistratorExtensions
{
    /// <summary>
    /// Registers one <see cref="ITableSetDescription{T}"/> - use <see cref="RepositoryRegistrationBuilder{T}.WithRepository{TInterface,TImplementation}"/>
    /// to register as many repositories as you wish
    /// </summary>
    /// <returns>Builder to register additional repositories</returns>
    public static RepositoryRegistrationBuilder<TStoreable> RegisterTableSet<TStoreable, TDescription>(
        this IRegistrator registrator)
        where TStoreable : class, IStoreable
        where TDescription : ITableSetDescription<TStoreable>
    {
        // Registered as ITableSetDescription<IStoreable> so every description, whatever its
        // storeable type, is found under one service type. Covariance (out T) lets TDescription
        // fit.
        registrator.Register<
            ITableSetDescription<IStoreable>, // NOTE REALLY IMPORTANT TO "CAST DOWN" TO IStoreable HERE!
            TDescription
        >();

        // The builder keeps the same registrator, so its later calls add to this container.
        return new(registrator);
    }

    /// <summary>
    /// Chains repository and migration registrations for one storeable type.
    /// </summary>
    public sealed class RepositoryRegistrationBuilder<TStoreable>
        where TStoreable : class, IStoreable
    {
        private readonly IRegistrator _registrator;

        internal RepositoryRegistrationBuilder(IRegistrator registrator)
        {
            _registrator = registrator;
        }

        public RepositoryRegistrationBuilder<TStoreable> WithRepository<TInterface, TImplementation>()
            where TInterface : IRepository<TStoreable>
            where TImplementation : TInterface
        {
            // Registered twice, so consumers can ask for either the generic repository or the
            // specific interface.
            _registrator.Register<
                IRepository<TStoreable>,
                TImplementation
            >();

            _registrator.Register<
                TInterface,
                TImplementation
            >();

            return this;
        }

        public RepositoryRegistrationBuilder<TStoreable> WithMigration<TMigration>()
            where TMigration : IMigration<TStoreable>
        {
            // As with table sets, all migrations share IMigration<IStoreable> so they can be
            // resolved together.
            _registrator.Register<
                IMigration<IStoreable>, // NOTE REALLY IMPORTANT TO "CAST DOWN" TO IStoreable HERE!
                TMigration
            >();

            return this;
        }
    }
}
