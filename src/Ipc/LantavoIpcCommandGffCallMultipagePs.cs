namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Calls the graphics engine on a file and writes one PostScript file a page.
   /// </summary>
   public class LantavoIpcCommandGffCallMultipagePs : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandGffCallMultipagePs" /> class.
      /// </summary>
      public LantavoIpcCommandGffCallMultipagePs()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandGffCallMultipagePs" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandGffCallMultipagePs(LantavoGffCommandParameterEngineCall parameter, Guid info)
         : base(parameter, info)
      {
      }
   }
}
