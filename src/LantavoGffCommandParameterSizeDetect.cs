namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The parameters of a size detection.
   /// </summary>
   public class LantavoGffCommandParameterSizeDetect : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterSizeDetect" /> class.
      /// </summary>
      public LantavoGffCommandParameterSizeDetect()
      {
         this.CommandType = LantavoGffCommandType.FileProperties;
      }

      /// <summary>
      /// Gets or sets the handler of the page count, known before the pages are detected.
      /// </summary>
      public EventHandler<LantavoFileDetailDetectEventArgs> SizeDetectInitEventHandler { get; set; }

      /// <summary>
      /// Gets or sets the handler of the finished detection.
      /// </summary>
      public EventHandler<LantavoFileDetailDetectEventArgs> SizeDetectFinishedEventHandler { get; set; }

      /// <summary>
      /// Gets or sets the handler of each detected page.
      /// </summary>
      public EventHandler<LantavoPageDetailDetectEventArgs> SizeDetectPageFinishedEventHandler { get; set; }
   }
}
