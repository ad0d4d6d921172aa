namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A message line shown as a numbered point (179's DisclaimerDialogAPTPViewModel numbers the lines of its disclaimer
    /// with it); its text is read from <paramref name="labelKey"/>.
    /// </summary>
    public class NumberedMessage : Message
    {
        public NumberedMessage(string labelKey)
        {
            LabelKey = labelKey;
        }
    }
}
