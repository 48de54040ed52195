namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The kinds of graphics engine commands.
   /// </summary>
   public enum LantavoGffCommandType
   {
      /// <summary>
      /// Detects the pages of a file and their sizes.
      /// </summary>
      FileProperties,

      /// <summary>
      /// Creates the histogram of a file.
      /// </summary>
      CreateHistogram,

      /// <summary>
      /// Creates a preview of a file.
      /// </summary>
      Preview,

      /// <summary>
      /// Creates the preview tiles of a file.
      /// </summary>
      PreviewTiles,

      /// <summary>
      /// Calls the graphics engine on a file.
      /// </summary>
      GffCall,

      /// <summary>
      /// Calls the graphics engine on a file and gets one PostScript file a page.
      /// </summary>
      GffCallMultipagePs,

      /// <summary>
      /// Gets the scan data of a file.
      /// </summary>
      Scan,

      /// <summary>
      /// Prints a file.
      /// </summary>
      Print,

      /// <summary>
      /// Sends a command to the scanner.
      /// </summary>
      Scanner
   }
}
