namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The size of a page.
   /// </summary>
   public class LantavoPageDetail
   {
      /// <summary>
      /// Gets or sets the width.
      /// </summary>
      public int Width { get; set; }

      /// <summary>
      /// Gets or sets the height.
      /// </summary>
      public int Height { get; set; }
   }
}
