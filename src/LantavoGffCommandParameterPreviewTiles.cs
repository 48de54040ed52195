namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The parameters of a preview tiles creation.
   /// </summary>
   public class LantavoGffCommandParameterPreviewTiles : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterPreviewTiles" /> class.
      /// </summary>
      public LantavoGffCommandParameterPreviewTiles()
      {
         this.CommandType = LantavoGffCommandType.PreviewTiles;
      }
   }
}
