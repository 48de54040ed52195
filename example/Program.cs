/*
 * Runs a size detection, a histogram and a multipage PS command on the file named by the first
 * argument, and prints the events they raise. Handlers are attached to the GalnoVan instance
 * first, then the three commands are queued. Each finished or error event signals a shared
 * countdown of three, and Main waits on it before the using block disposes the instance.
 */
namespace De.Lantavo.GraphicsEngine.Example
{
   using System;
   using System.Linq;
   using System.Threading;

   /// <summary>
   /// Runs a size detection, a histogram and a multipage PS command on a file and prints every event.
   /// </summary>
   internal static class Program
   {
      /// <summary>
      /// Runs the commands on the file named by the first argument.
      /// </summary>
      /// <param name="args">The path of the input file.</param>
      private static void Main(string[] args)
      {
         // One count per queued command. Only the finished and error handlers signal it, so this
         // count must match the number of AddCommandFromParameter calls below.
         var pending = new CountdownEvent(3);
         using (var galnoVan = new GalnoVan("Example"))
         {
            galnoVan.ExecutingCommandFinished += (sender, e) =>
            {
               var histogram = e.Result as int[];
               // Only an int array result gets a list. Each array index is a byte value and only
               // nonzero counts are printed, so counts[65] == 3 prints "65x3".
               Console.WriteLine("Finished {0}{1}", e.Command.CommandType, histogram == null ? string.Empty : ": " + string.Join(", ",
                  histogram.Select((count, value) => new { count, value }).Where(x => x.count > 0).Select(x => string.Format("{0}x{1}", x.value, x.count))));
               pending.Signal();
            };
            galnoVan.ExecutingCommandError += (sender, e) =>
            {
               Console.WriteLine("Error {0}: {1}", e.Command.CommandType, ((Exception)e.Result).Message);
               pending.Signal();
            };
            galnoVan.ExecutingCommandCanceled += (sender, e) => Console.WriteLine("Canceled {0}", e.Command.CommandType);
            galnoVan.ExecutingCommandMultipagePs += (sender, e) => Console.WriteLine("PS page {0}: {1}", e.PageIndex, e.PageFilePath);
            galnoVan.ScannerStatusReceived += (sender, e) => Console.WriteLine("Scanner: {0}", e.ScannerStatus);
            galnoVan.Initialize(2, false, null, null, false);

            galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterSizeDetect
            {
               FilePath = args[0],
               SizeDetectInitEventHandler = (sender, e) => Console.WriteLine("Pages: {0}", e.FileDetail.PageCount),
               SizeDetectPageFinishedEventHandler = (sender, e) => Console.WriteLine("Page {0}: {1} x {2}", e.IndexWithinPageDetails, e.PageDetail.Width, e.PageDetail.Height),
               SizeDetectFinishedEventHandler = (sender, e) => Console.WriteLine("Size detection log: {0}", e.LogFile)
            });
            galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterHistogram { FilePath = args[0] });
            galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCallMultipagePs) { FilePath = args[0] });
            // Blocks until three signals arrive, so the instance is not disposed before every
            // command has finished or failed.
            pending.Wait();
         }
      }
   }
}
