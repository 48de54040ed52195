namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Announces the format of the graphics data that follows.
   /// </summary>
   public class LantavoIpcReplyGraphicsDataInit : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the format of the data.
      /// </summary>
      public LantavoGraphicsDataFormat DataFormat { get; set; }
   }
}
