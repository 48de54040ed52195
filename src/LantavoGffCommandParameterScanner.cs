namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The parameters of a scanner command.
   /// </summary>
   public class LantavoGffCommandParameterScanner : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterScanner" /> class.
      /// </summary>
      public LantavoGffCommandParameterScanner()
      {
         this.CommandType = LantavoGffCommandType.Scanner;
      }

      /// <summary>
      /// Gets or sets the command for the scanner.
      /// </summary>
      public LantavoScannerCommand ScannerCommand { get; set; }
   }
}
