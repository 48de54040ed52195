namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// A status reported by the scanner.
   /// </summary>
   public class LantavoScannerStatusEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoScannerStatusEventArgs" /> class.
      /// </summary>
      /// <param name="scannerStatus">The status.</param>
      public LantavoScannerStatusEventArgs(string scannerStatus)
      {
         this.ScannerStatus = scannerStatus;
      }

      /// <summary>
      /// Gets the status.
      /// </summary>
      public string ScannerStatus { get; private set; }
   }
}
