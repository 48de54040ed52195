namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Reports a PostScript page file that a multipage PS command wrote.
   /// </summary>
   public class LantavoIpcReplyMultipagePs : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the path of the page's file.
      /// </summary>
      public string PageFilePath { get; set; }

      /// <summary>
      /// Gets or sets the index of the page.
      /// </summary>
      public int PageIndex { get; set; }
   }
}
