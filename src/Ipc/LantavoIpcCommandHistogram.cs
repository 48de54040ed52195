namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Creates the histogram of a file.
   /// </summary>
   public class LantavoIpcCommandHistogram : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandHistogram" /> class.
      /// </summary>
      public LantavoIpcCommandHistogram()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandHistogram" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandHistogram(LantavoGffCommandParameterHistogram parameter, Guid info)
         : base(parameter, info)
      {
      }
   }
}
