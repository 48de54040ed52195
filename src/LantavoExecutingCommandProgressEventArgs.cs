namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The data of a command's progress.
   /// </summary>
   public class LantavoExecutingCommandProgressEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoExecutingCommandProgressEventArgs" /> class.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="progress">The progress, from 0.0 to 1.0.</param>
      public LantavoExecutingCommandProgressEventArgs(LantavoGffCommand command, double progress)
      {
         this.Command = command;
         this.Progress = progress;
      }

      /// <summary>
      /// Gets the command.
      /// </summary>
      public LantavoGffCommand Command { get; private set; }

      /// <summary>
      /// Gets the progress, from 0.0 to 1.0.
      /// </summary>
      public double Progress { get; private set; }

      /// <summary>
      /// Gets or sets whether the command is to be interrupted.
      /// </summary>
      public bool DoInterrupt { get; set; }
   }
}
