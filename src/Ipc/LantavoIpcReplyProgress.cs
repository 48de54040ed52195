namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Reports the progress of the running command.
   /// </summary>
   public class LantavoIpcReplyProgress : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the progress, from 0.0 to 1.0.
      /// </summary>
      public double Progress { get; set; }
   }
}
