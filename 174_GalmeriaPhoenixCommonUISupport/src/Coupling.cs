namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum Coupling
    {
        Absolute,
        Relative
    }
}
