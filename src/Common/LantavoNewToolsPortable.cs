namespace De.Lantavo.Common
{
   using System;
   using System.Globalization;
   using System.Reflection;

   /// <summary>
   /// Holds helpers for events, messages and reflection.
   /// </summary>
   public static class LantavoNewToolsPortable
   {
      /// <summary>
      /// The members that <see cref="ReflectionGetValueObject"/> follows.
      /// </summary>
      private const BindingFlags MEMBER_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

      /// <summary>
      /// Raises an event; does nothing when no handler is attached.
      /// </summary>
      /// <typeparam name="T">The type of the event data.</typeparam>
      /// <param name="handler">The event's handlers.</param>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event data.</param>
      public static void Raise<T>(EventHandler<T> handler, object sender, T e)
      {
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Formats an exception message.
      /// </summary>
      /// <param name="format">The composite format string.</param>
      /// <param name="args">The values to format.</param>
      /// <returns>The formatted message.</returns>
      public static string ExceptionFormat(this string format, params object[] args)
      {
         return string.Format(CultureInfo.InvariantCulture, format, args);
      }

      /// <summary>
      /// Gets an exception's message followed by its type's name.
      /// </summary>
      /// <param name="exception">The exception.</param>
      /// <returns>The text "message (TypeName)".</returns>
      public static string MessageAndType(this Exception exception)
      {
         return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", exception.Message, exception.GetType().Name);
      }

      /// <summary>
      /// Follows a dotted path of fields or properties, public or not, from an object.
      /// </summary>
      /// <param name="source">The object the path starts at.</param>
      /// <param name="path">The path, for example "_printObject.JobId".</param>
      /// <returns>The value at the end of the path; <c>null</c> where the object or a link is null or missing.</returns>
      public static object ReflectionGetValueObject(this object source, string path)
      {
         object value = source;
         foreach (string name in path.Split('.'))
         {
            if (value == null)
            {
               return null;
            }

            Type type = value.GetType();
            FieldInfo field = type.GetField(name, MEMBER_FLAGS);
            PropertyInfo property = field == null ? type.GetProperty(name, MEMBER_FLAGS) : null;
            value = field != null ? field.GetValue(value) : property != null ? property.GetValue(value) : null;
         }

         return value;
      }
   }
}
