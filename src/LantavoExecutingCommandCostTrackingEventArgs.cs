namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The cost tracking data of a printed page.
   /// </summary>
   public class LantavoExecutingCommandCostTrackingEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoExecutingCommandCostTrackingEventArgs" /> class.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="costTrackingData">The cost tracking data.</param>
      /// <param name="printObjectId">The id of the printed object.</param>
      public LantavoExecutingCommandCostTrackingEventArgs(LantavoGffCommand command, long costTrackingData, int printObjectId)
      {
         this.Command = command;
         this.CostTrackingData = costTrackingData;
         this.PrintObjectId = printObjectId;
      }

      /// <summary>
      /// Gets the command.
      /// </summary>
      public LantavoGffCommand Command { get; private set; }

      /// <summary>
      /// Gets the cost tracking data.
      /// </summary>
      public long CostTrackingData { get; private set; }

      /// <summary>
      /// Gets the id of the printed object.
      /// </summary>
      public int PrintObjectId { get; private set; }
   }
}
