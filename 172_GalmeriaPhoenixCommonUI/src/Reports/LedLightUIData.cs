namespace Galmeria.Phoenix.CommonUI.Reports
{
    /// <summary>
    /// Represents the UI data for the values indicated by LED lights.
    /// </summary>
    public class LedLightUIData : HierarchicalUIData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LedLightUIData"/> class.
        /// </summary>
        public LedLightUIData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LedLightUIData"/> class.
        /// </summary>
        /// <param name="ledLights">A list of LED light types.</param>
        public LedLightUIData(params LedLightType[] ledLights)
        {
            foreach (var ledLight in ledLights)
            {
                // The same enum name is used as both the item id and the graphic key.
                Items.Add(new UIDataItem {Id = ledLight.ToString(), GraphicKey = ledLight.ToString()});
            }
        }
    }
}
