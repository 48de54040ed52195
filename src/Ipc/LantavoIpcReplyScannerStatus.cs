namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Reports the status of the scanner; ends a scanner command.
   /// </summary>
   public class LantavoIpcReplyScannerStatus : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the status.
      /// </summary>
      public string ScannerStatus { get; set; }
   }
}
