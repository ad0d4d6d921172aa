/*
 * Factory that builds the simulated fitting system for a given model name.
 */
namespace Gallavia.FittingSimulator
{
    using System;

    public abstract class Fittingimulator
    {
        public static IFittingSimulator getFittingSystem(String model)
        {
            return new FittingSimulator(model);
        }
    }
}
