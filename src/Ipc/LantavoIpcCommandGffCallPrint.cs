namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Prints a file.
   /// </summary>
   public class LantavoIpcCommandGffCallPrint : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandGffCallPrint" /> class.
      /// </summary>
      public LantavoIpcCommandGffCallPrint()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandGffCallPrint" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandGffCallPrint(LantavoGffCommandParameterPrint parameter, Guid info)
         : base(parameter, info)
      {
      }
   }
}
