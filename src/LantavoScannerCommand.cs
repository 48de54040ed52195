namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The commands of a scanner.
   /// </summary>
   public enum LantavoScannerCommand
   {
      /// <summary>
      /// Asks the scanner to report when it is ready.
      /// </summary>
      NotifyReady,

      /// <summary>
      /// Asks the scanner to scan.
      /// </summary>
      Scan
   }
}
