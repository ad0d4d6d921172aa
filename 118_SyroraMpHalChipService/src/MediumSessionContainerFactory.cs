/*
 * Creates a new medium session container on each Create call, all sharing the one session factory
 * checked for null at construction.
 */
using System;

namespace Syrora.MpHal.ChipService;

internal class MediumSessionContainerFactory : IMediumSessionContainerFactory
{
    private readonly IMediumSessionFactory mediumSessionFactory;

    public MediumSessionContainerFactory(IMediumSessionFactory mediumSessionStateFactory)
    {
        this.mediumSessionFactory = mediumSessionStateFactory ?? throw new ArgumentNullException(nameof(mediumSessionStateFactory));
    }

    public IMediumSessionContainer Create()
    {
        return new MediumSessionContainer(this.mediumSessionFactory);
    }
}
