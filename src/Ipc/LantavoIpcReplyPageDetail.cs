namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Reports the size of a page found by a size detection.
   /// </summary>
   public class LantavoIpcReplyPageDetail : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the page's size.
      /// </summary>
      public LantavoPageDetail PageDetail { get; set; }

      /// <summary>
      /// Gets or sets the index of the page.
      /// </summary>
      public int IndexWithinPageDetails { get; set; }
   }
}
