namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The parameters of a histogram creation.
   /// </summary>
   public class LantavoGffCommandParameterHistogram : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterHistogram" /> class.
      /// </summary>
      public LantavoGffCommandParameterHistogram()
      {
         this.CommandType = LantavoGffCommandType.CreateHistogram;
      }
   }
}
