namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Sends a command to the scanner.
   /// </summary>
   public class LantavoIpcCommandScanner : LantavoIpcCommandFile
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandScanner" /> class.
      /// </summary>
      public LantavoIpcCommandScanner()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandScanner" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandScanner(LantavoGffCommandParameterScanner parameter, Guid info)
         : base(parameter, info)
      {
         this.ScannerCommand = parameter.ScannerCommand;
      }

      /// <summary>
      /// Gets or sets the command for the scanner.
      /// </summary>
      public LantavoScannerCommand ScannerCommand { get; set; }
   }
}
