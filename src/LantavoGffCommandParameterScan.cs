namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The parameters of a scan data command.
   /// </summary>
   public class LantavoGffCommandParameterScan : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterScan" /> class.
      /// </summary>
      public LantavoGffCommandParameterScan()
      {
         this.CommandType = LantavoGffCommandType.Scan;
      }

      /// <summary>
      /// Gets or sets the handler of the graphics data's format, raised before the data.
      /// </summary>
      public EventHandler<LantavoExecutingCommandGraphicsDataInitEventArgs> DataInitEventHandler { get; set; }

      /// <summary>
      /// Gets or sets the handler of the graphics data.
      /// </summary>
      public EventHandler<LantavoExecutingCommandGraphicsDataEventArgs> DataReceivedEventHandler { get; set; }
   }
}
