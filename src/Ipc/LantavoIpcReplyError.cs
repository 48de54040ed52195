namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;
   using System.Text.Json.Serialization;

   /// <summary>
   /// Ends the running command with an error.
   /// </summary>
   public class LantavoIpcReplyError : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the error's message.
      /// </summary>
      public string Message { get; set; }

      /// <summary>
      /// Gets the error.
      /// </summary>
      [JsonIgnore]
      public Exception Error
      {
         get { return new LantavoGffCallFailedException(this.Message); }
      }
   }
}
