namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The exception of a failed graphics engine command.
   /// </summary>
   public class LantavoGffCallFailedException : Exception
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCallFailedException" /> class.
      /// </summary>
      public LantavoGffCallFailedException()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCallFailedException" /> class.
      /// </summary>
      /// <param name="message">The message.</param>
      public LantavoGffCallFailedException(string message)
         : base(message)
      {
      }
   }
}
