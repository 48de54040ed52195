namespace De.Lantavo.Common
{
   using System;
   using System.Diagnostics;
   using System.Globalization;

   /// <summary>
   /// Writes trace messages through <see cref="Trace"/>.
   /// </summary>
   public static class LantavoTracer
   {
      /// <summary>
      /// Writes an information message.
      /// </summary>
      /// <param name="format">The composite format string.</param>
      /// <param name="args">The values to format.</param>
      public static void TraceInfo(string format, params object[] args)
      {
         Trace.TraceInformation(string.Format(CultureInfo.InvariantCulture, format, args));
      }

      /// <summary>
      /// Writes a warning message.
      /// </summary>
      /// <param name="format">The composite format string.</param>
      /// <param name="args">The values to format.</param>
      public static void TraceWarning(string format, params object[] args)
      {
         Trace.TraceWarning(string.Format(CultureInfo.InvariantCulture, format, args));
      }

      /// <summary>
      /// Writes an error message.
      /// </summary>
      /// <param name="format">The composite format string.</param>
      /// <param name="args">The values to format.</param>
      public static void TraceError(string format, params object[] args)
      {
         Trace.TraceError(string.Format(CultureInfo.InvariantCulture, format, args));
      }

      /// <summary>
      /// Writes an exception as an error message.
      /// </summary>
      /// <param name="exception">The exception to write.</param>
      public static void TraceException(Exception exception)
      {
         Trace.TraceError(exception.ToString());
      }
   }
}
