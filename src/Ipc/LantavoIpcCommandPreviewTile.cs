namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Creates the preview tiles of a file.
   /// </summary>
   public class LantavoIpcCommandPreviewTile : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandPreviewTile" /> class.
      /// </summary>
      public LantavoIpcCommandPreviewTile()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandPreviewTile" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandPreviewTile(LantavoGffCommandParameterPreviewTiles parameter, Guid info)
         : base(parameter, info)
      {
      }
   }
}
