namespace De.Lantavo.GraphicsEngine.Ipc
{
   /// <summary>
   /// Ends a histogram creation with its result.
   /// </summary>
   public class LantavoIpcReplyHistogramFinished : LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the log file of the command.
      /// </summary>
      public string LogFile { get; set; }

      /// <summary>
      /// Gets or sets the counts of each of the 256 byte values.
      /// </summary>
      public int[] Counts { get; set; }

      /// <summary>
      /// Gets the histogram.
      /// </summary>
      /// <returns>The counts of each of the 256 byte values.</returns>
      public int[] Histogram()
      {
         return this.Counts;
      }
   }
}
