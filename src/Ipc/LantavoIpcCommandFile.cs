namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// A command from a graphics core to its engine client that works on an input file.
   /// </summary>
   public abstract class LantavoIpcCommandFile : LantavoIpcCommand
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandFile" /> class.
      /// </summary>
      protected LantavoIpcCommandFile()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandFile" /> class.
      /// </summary>
      /// <param name="parameter">The parameters of the command.</param>
      /// <param name="info">The identifier of the command.</param>
      protected LantavoIpcCommandFile(LantavoGffCommandParameter parameter, Guid info)
      {
         this.FilePath = parameter.FilePath;
         this.Info = info;
      }

      /// <summary>
      /// Gets or sets the path of the input file.
      /// </summary>
      public string FilePath { get; set; }
   }
}
