namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The format of the graphics data of a command, announced before the data.
   /// </summary>
   public class LantavoExecutingCommandGraphicsDataInitEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoExecutingCommandGraphicsDataInitEventArgs" /> class.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="dataFormat">The format of the data.</param>
      public LantavoExecutingCommandGraphicsDataInitEventArgs(LantavoGffCommand command, LantavoGraphicsDataFormat dataFormat)
      {
         this.Command = command;
         this.DataFormat = dataFormat;
      }

      /// <summary>
      /// Gets the command.
      /// </summary>
      public LantavoGffCommand Command { get; private set; }

      /// <summary>
      /// Gets the format of the data.
      /// </summary>
      public LantavoGraphicsDataFormat DataFormat { get; private set; }
   }
}
