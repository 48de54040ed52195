namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The parameters of a preview creation.
   /// </summary>
   public class LantavoGffCommandParameterPreview : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterPreview" /> class.
      /// </summary>
      public LantavoGffCommandParameterPreview()
      {
         this.CommandType = LantavoGffCommandType.Preview;
      }

      /// <summary>
      /// Gets or sets the width of a row of graphics data; no data is sent when it is zero.
      /// </summary>
      public int GraphicsDataWidth { get; set; }

      /// <summary>
      /// Gets or sets the handler of the graphics data.
      /// </summary>
      public EventHandler<LantavoExecutingCommandGraphicsDataEventArgs> DataReceivedEventHandler { get; set; }

      /// <summary>
      /// Gets or sets the handler of the graphics data's format, raised before the data.
      /// </summary>
      public EventHandler<LantavoExecutingCommandGraphicsDataInitEventArgs> DataInitEventHandler { get; set; }
   }
}
