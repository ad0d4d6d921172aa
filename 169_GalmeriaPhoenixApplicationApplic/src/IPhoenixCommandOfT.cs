namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// A <see cref="IPhoenixCommand"/> whose parameter is of type <typeparamref name="T"/> (179's ApplicationCommandsModule
    /// registers its commands as IPhoenixCommand&lt;object&gt;).
    /// </summary>
    public interface IPhoenixCommand<in T> : IPhoenixCommand
    {
        void Execute(T parameter);

        bool CanExecute(T parameter);
    }
}
