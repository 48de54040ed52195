namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The parameters of a print command.
   /// </summary>
   public class LantavoGffCommandParameterPrint : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterPrint" /> class.
      /// </summary>
      public LantavoGffCommandParameterPrint()
      {
         this.CommandType = LantavoGffCommandType.Print;
      }

      /// <summary>
      /// Gets or sets the handler of the cost tracking data of each printed page.
      /// </summary>
      public EventHandler<LantavoExecutingCommandCostTrackingEventArgs> CostTrackingEventHandler { get; set; }
   }
}
