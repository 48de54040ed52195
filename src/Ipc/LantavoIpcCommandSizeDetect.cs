namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Detects the pages of a file and their sizes.
   /// </summary>
   public class LantavoIpcCommandSizeDetect : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandSizeDetect" /> class.
      /// </summary>
      public LantavoIpcCommandSizeDetect()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandSizeDetect" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandSizeDetect(LantavoGffCommandParameterSizeDetect parameter, Guid info)
         : base(parameter, info)
      {
      }
   }
}
