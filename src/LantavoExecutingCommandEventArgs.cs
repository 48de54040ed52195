namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The data of a command's finish, error or cancel.
   /// </summary>
   public class LantavoExecutingCommandEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoExecutingCommandEventArgs" /> class.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="result">The command's result.</param>
      public LantavoExecutingCommandEventArgs(LantavoGffCommand command, object result = null)
      {
         this.Command = command;
         this.Result = result;
      }

      /// <summary>
      /// Gets the command.
      /// </summary>
      public LantavoGffCommand Command { get; private set; }

      /// <summary>
      /// Gets the command's result: <c>null</c> on success, the histogram of a histogram creation, the exception on error.
      /// </summary>
      public object Result { get; private set; }
   }
}
