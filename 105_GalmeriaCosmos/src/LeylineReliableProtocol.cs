namespace Galmeria.Cosmos
{
	public class LeylineReliableProtocol : LeylineProtocol
	{
		private int retries = 0;

		public LeylineReliableProtocol(ProtocolEndpoint e) : base(e) 
		{
		}

		public int Retries
		{
			set { retries = value; }
			get { return retries; }
		}


		public override IDatagram SendAndReceive(IDatagram sendDatagram)
		{
			// Makes one first attempt plus Retries more, so Retries 2 gives three calls and a
			// negative value gives none, returning null at once.
			for (int i = 0; i < retries + 1; ++i)
			{
				IDatagram rd = base.SendAndReceive(sendDatagram);
				if (rd != null)
				{
					return rd;
				}
			}
			// Reached only when every attempt returned null.
			return null;
		}

	}
}
