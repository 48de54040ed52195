namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The parameters of a graphics engine command; each command type has its own subclass.
   /// </summary>
   public abstract class LantavoGffCommandParameter
   {
      /// <summary>
      /// Gets the type of the command.
      /// </summary>
      public LantavoGffCommandType CommandType { get; protected set; }

      /// <summary>
      /// Gets or sets the path of the input file.
      /// </summary>
      public string FilePath { get; set; }

      /// <summary>
      /// Gets or sets the rank of the job; a lower rank runs first.
      /// </summary>
      public int JobRank { get; set; }

      /// <summary>
      /// Gets or sets client defined information.
      /// </summary>
      public object Tag { get; set; }

      /// <summary>
      /// Gets or sets the handler of the command's progress.
      /// </summary>
      public EventHandler<LantavoExecutingCommandProgressEventArgs> ProgressEventHandler { get; set; }

      /// <summary>
      /// Gets or sets the log file the graphics engine wrote for the command.
      /// </summary>
      public string LogFile { get; set; }
   }
}
