namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// The error that ended the connection to an engine client.
   /// </summary>
   internal class LantavoIpcErrorEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcErrorEventArgs" /> class.
      /// </summary>
      /// <param name="error">The error.</param>
      public LantavoIpcErrorEventArgs(Exception error)
      {
         this.Error = error;
      }

      /// <summary>
      /// Gets the error.
      /// </summary>
      public Exception Error { get; private set; }
   }
}
