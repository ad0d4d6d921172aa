/*
 * Exception type whose constructors pass an optional message and inner cause straight to
 * System.Exception.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
   public class PrescriptionException : Exception
   {
      public PrescriptionException()
      {
      }

      /// <summary>
      /// The wrapped exception becomes InnerException, so its stack trace stays available.
      /// </summary>
      public PrescriptionException(string message, Exception exception) : base(message, exception)
      {
      }

      public PrescriptionException(string message) : base(message)
      {

      }
   }
}
