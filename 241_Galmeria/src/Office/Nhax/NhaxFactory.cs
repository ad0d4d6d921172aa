using System.Diagnostics.CodeAnalysis;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.Nhax
{
	/// <summary>
	/// Factory for creating NHAX instances.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class NhaxFactory
	{
		/// <summary>
		/// Creates a NOAH client.
		/// </summary>
		public static INoahClient CreateClient()
		{
			// Concrete types are internal, so callers obtain instances only through these
			// interface-returning methods.
			return new NoahClient();
		}

		/// <summary>
		/// Creates a NOAH session.
		/// </summary>
		public static INoahSession CreateSession()
		{
			return new NoahSession();
		}

		/// <summary>
		/// Creates an action for usage in a NOAH session.
		/// </summary>
		public static INoahAction CreateAction()
		{
			return new NoahAction();
		}

		/// <summary>
		/// Creates a native format writer which can export a client and its session to a NHAX file.
		/// </summary>
		/// <returns>A new native format writer instance.</returns>
		public static INativeFormatWriter CreateNativeFormatWriter()
		{
			return new NativeFormatWriter();
		}

		public static INativeFormatReader CreateNativeFormatReader()
		{
			return new NativeFormatReader();
		}
	}
}
