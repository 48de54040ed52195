namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The format of graphics data.
   /// </summary>
   public class LantavoGraphicsDataFormat
   {
      /// <summary>
      /// Gets or sets the number of bytes a row.
      /// </summary>
      public int Width { get; set; }

      /// <summary>
      /// Gets or sets the number of rows.
      /// </summary>
      public int Height { get; set; }
   }
}
