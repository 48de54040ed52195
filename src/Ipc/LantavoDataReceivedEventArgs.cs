namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// A message received from an engine client.
   /// </summary>
   internal class LantavoDataReceivedEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoDataReceivedEventArgs" /> class.
      /// </summary>
      /// <param name="command">The message.</param>
      public LantavoDataReceivedEventArgs(LantavoIpcCommand command)
      {
         this.Command = command;
      }

      /// <summary>
      /// Gets the message.
      /// </summary>
      public LantavoIpcCommand Command { get; private set; }
   }
}
