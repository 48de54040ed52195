namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Carries a part of the graphics data of the running command.
   /// </summary>
   public class LantavoIpcReplyGraphicsData : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the data.
      /// </summary>
      public byte[] Data { get; set; }

      /// <summary>
      /// Gets or sets whether this is the last data.
      /// </summary>
      public bool EndOfData { get; set; }
   }
}
