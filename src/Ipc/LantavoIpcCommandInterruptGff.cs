namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Interrupts the running command whose identifier is <see cref="LantavoIpcCommand.Info"/>.
   /// </summary>
   public class LantavoIpcCommandInterruptGff : LantavoIpcCommand
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandInterruptGff" /> class.
      /// </summary>
      public LantavoIpcCommandInterruptGff()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandInterruptGff" /> class.
      /// </summary>
      /// <param name="info">The identifier of the command to interrupt.</param>
      public LantavoIpcCommandInterruptGff(Guid info)
      {
         this.Info = info;
      }
   }
}
