namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Reports the cost tracking data of a printed page.
   /// </summary>
   public class LantavoIpcReplyCostTrackingData : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the cost tracking data.
      /// </summary>
      public long CostTrackingData { get; set; }

      /// <summary>
      /// Gets or sets the id of the printed object.
      /// </summary>
      public int PrintObjectId { get; set; }
   }
}
