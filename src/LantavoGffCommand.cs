namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// A queued graphics engine command, ordered by the rank of its job.
   /// </summary>
   public class LantavoGffCommand : IComparable<LantavoGffCommand>
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGffCommand" /> class.
      /// </summary>
      /// <param name="parameter">The command's parameters.</param>
      /// <param name="referenceId">Client defined information.</param>
      public LantavoGffCommand(LantavoGffCommandParameter parameter, long referenceId)
      {
         this.CommandParameter = parameter;
         this.ReferenceId = referenceId;
      }

      /// <summary>
      /// Gets the command's parameters.
      /// </summary>
      public LantavoGffCommandParameter CommandParameter { get; private set; }

      /// <summary>
      /// Gets the client defined information.
      /// </summary>
      public long ReferenceId { get; private set; }

      /// <summary>
      /// Gets the type of the command.
      /// </summary>
      public LantavoGffCommandType CommandType
      {
         get { return this.CommandParameter.CommandType; }
      }

      /// <summary>
      /// Gets or sets the time the command has taken on its core.
      /// </summary>
      public TimeSpan ExecutionTime { get; set; }

      /// <summary>
      /// Gets whether this is a scanner command with the given scanner command.
      /// </summary>
      /// <param name="scannerCommand">The scanner command.</param>
      /// <returns><c>true</c> for a scanner command with <paramref name="scannerCommand"/>.</returns>
      public bool IsScannerCommand(LantavoScannerCommand scannerCommand)
      {
         var scannerParameter = this.CommandParameter as LantavoGffCommandParameterScanner;
         return scannerParameter != null && scannerParameter.ScannerCommand == scannerCommand;
      }

      /// <summary>
      /// Compares the ranks of the commands' jobs.
      /// </summary>
      /// <param name="other">The other command.</param>
      /// <returns>Less than zero when this command runs first.</returns>
      public int CompareTo(LantavoGffCommand other)
      {
         return this.CommandParameter.JobRank.CompareTo(other.CommandParameter.JobRank);
      }
   }
}
