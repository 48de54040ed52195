namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Reports the details of a file found by a size detection; ends it when complete.
   /// </summary>
   public class LantavoIpcReplySizeDetect : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the log file of the command.
      /// </summary>
      public string LogFile { get; set; }

      /// <summary>
      /// Gets or sets the file's details.
      /// </summary>
      public LantavoFileDetail FileDetail { get; set; }

      /// <summary>
      /// Gets or sets whether the detection is complete.
      /// </summary>
      public bool Complete { get; set; }
   }
}
