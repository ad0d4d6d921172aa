/*
 * Carries one notification's identity, header and description keys, side flags and command. The
 * constructor copies the side flags into a new object, so later changes to the caller's object do
 * not reach the request, and a null side becomes both sides false.
 */
namespace Galmeria.Phoenix.CommonUI.NotificationCenter
{
	// No part holds this namespace: using Galmeria.Phoenix.CommonUI.UserMessages;

	public class NotificationRequest
	{
		public NotificationRequest(string id, string headerKey, string descriptionKey, Sideable<bool> side, UICommand command)
		{
			this.Id = id;
			this.HeaderKey = headerKey;
			this.DescriptionKey = descriptionKey;
			this.Side = new Sideable<bool>()
			{
				Left = side?.Left ?? false,
				Right = side?.Right ?? false
			};
			this.Command = command;
		}

		public string Id { get; private set; }
		public string HeaderKey { get; private set; }
		public string DescriptionKey { get; private set; }
		public Sideable<bool> Side { get; set; }
		public UICommand Command { get; private set; }
	}
}
