namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The class <see cref="BinauralUIData"/> is an <see cref="BinauralItem{T}"/> that contains <see cref="UIDataItem"/> elements.
    /// </summary>
    public class BinauralUIData : BinauralItem<UIDataItem>
    {
    }
}
