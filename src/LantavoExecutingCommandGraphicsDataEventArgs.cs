namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// A part of the graphics data of a command.
   /// </summary>
   public class LantavoExecutingCommandGraphicsDataEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoExecutingCommandGraphicsDataEventArgs" /> class.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="data">The data.</param>
      /// <param name="endOfData">Whether this is the last data.</param>
      public LantavoExecutingCommandGraphicsDataEventArgs(LantavoGffCommand command, byte[] data, bool endOfData)
      {
         this.Command = command;
         this.Data = data;
         this.EndOfData = endOfData;
      }

      /// <summary>
      /// Gets the command.
      /// </summary>
      public LantavoGffCommand Command { get; private set; }

      /// <summary>
      /// Gets the data.
      /// </summary>
      public byte[] Data { get; private set; }

      /// <summary>
      /// Gets or sets whether this is the last data; a handler sets it to end the command.
      /// </summary>
      public bool EndOfData { get; set; }
   }
}
