namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Calls the graphics engine on a file.
   /// </summary>
   public class LantavoIpcCommandGffCall : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandGffCall" /> class.
      /// </summary>
      public LantavoIpcCommandGffCall()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandGffCall" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandGffCall(LantavoGffCommandParameterEngineCall parameter, Guid info)
         : base(parameter, info)
      {
      }
   }
}
