namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Creates a preview of a file.
   /// </summary>
   public class LantavoIpcCommandPreview : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandPreview" /> class.
      /// </summary>
      public LantavoIpcCommandPreview()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandPreview" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandPreview(LantavoGffCommandParameterPreview parameter, Guid info)
         : base(parameter, info)
      {
         this.GraphicsDataWidth = parameter.GraphicsDataWidth;
      }

      /// <summary>
      /// Gets or sets the width of a row of graphics data; no data is sent when it is zero.
      /// </summary>
      public int GraphicsDataWidth { get; set; }
   }
}
