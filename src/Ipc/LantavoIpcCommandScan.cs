namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Gets the scan data of a file.
   /// </summary>
   public class LantavoIpcCommandScan : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandScan" /> class.
      /// </summary>
      public LantavoIpcCommandScan()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandScan" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandScan(LantavoGffCommandParameterScan parameter, Guid info)
         : base(parameter, info)
      {
      }
   }
}
