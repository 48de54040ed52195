namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Ends the running command, or answers the init command.
   /// </summary>
   public class LantavoIpcReplyCommandFinished : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the log file of the command.
      /// </summary>
      public string LogFile { get; set; }

      /// <summary>
      /// Gets or sets whether the command succeeded.
      /// </summary>
      public bool Success { get; set; }
   }
}
