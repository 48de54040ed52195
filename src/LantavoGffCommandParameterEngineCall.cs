namespace De.Lantavo.GraphicsEngine
{
   /// <summary>
   /// The parameters of a graphics engine call.
   /// </summary>
   public class LantavoGffCommandParameterEngineCall : LantavoGffCommandParameter
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommandParameterEngineCall" /> class.
      /// </summary>
      /// <param name="commandType"><see cref="LantavoGffCommandType.GffCall"/> or <see cref="LantavoGffCommandType.GffCallMultipagePs"/>.</param>
      public LantavoGffCommandParameterEngineCall(LantavoGffCommandType commandType)
      {
         this.CommandType = commandType;
      }
   }
}
