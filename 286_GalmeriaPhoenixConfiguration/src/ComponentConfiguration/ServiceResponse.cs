/*
 * Carries a service call's typed payload with its ServiceResult, error text, associated exception
 * and HTTP status code, each set independently through a public property.
 */
using System;
using System.Net;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	public class ServiceResponse<T>
	{
		public T ResponseData { get; set; }

		public ServiceResult Result { get; set; }

		public string ErrorMessage { get; set; }

		public Exception AssociatedException { get; set; }

		public HttpStatusCode ResponseStatusCode { get; set; }
	}
}
