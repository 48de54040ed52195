/*
 * Exercises the command scheduler end to end against real engine client processes: each test
 * builds one scheduler with its own temp folder, queues command parameters, then waits on the
 * finished and error events, which the constructor routes into a blocking collection and a shared
 * log. TakeEnded blocks until a given number of commands has ended, and WaitFor spins until a log
 * line appears, so assertions read a settled state rather than racing the engines. Engines pause
 * about 20 ms per page, so multi-page inputs keep a core busy long enough to observe ordering,
 * overlap and interrupts. Dispose must run after each test to stop the engines before the folder
 * is deleted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace De.Lantavo.GraphicsEngine.Tests
{
   /// <summary>
   /// Runs the jobs of <see cref="GalnoVan"/> on real processes of the stand-in engine.
   /// </summary>
   public sealed class GalnoVanTests : IDisposable
   {
      /// <summary>
      /// Upper bound for each wait in TakeEnded and WaitFor; a hung command fails the test instead
      /// of blocking it.
      /// </summary>
      private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

      /// <summary>
      /// Process names carry no extension, so the extension is dropped for
      /// Process.GetProcessesByName.
      /// </summary>
      private static readonly string EngineName = Path.GetFileNameWithoutExtension(LantavoGraphicsEngineFactoryFactory.ClientProcessPath());

      /// <summary>
      /// A name that is fresh for every test instance, so two test runs never share it.
      /// </summary>
      private readonly GalnoVan _galnoVan = new GalnoVan("Test" + Guid.NewGuid().ToString("N"));

      private readonly string _folder = Directory.CreateTempSubdirectory("lantavo").FullName;

      /// <summary>
      /// Fed by both the finished and the error event; TakeEnded drains it in the order commands
      /// ended.
      /// </summary>
      private readonly BlockingCollection<LantavoExecutingCommandEventArgs> _ended = new BlockingCollection<LantavoExecutingCommandEventArgs>();

      /// <summary>
      /// Written from engine event threads, so every access goes through Note or Log under a lock
      /// on the list.
      /// </summary>
      private readonly List<string> _log = new List<string>();

      public GalnoVanTests()
      {
         // A finished command is logged as "end" plus its tag, and a failed one as "error" plus
         // its tag; tests without tags see "end " or "error ".
         _galnoVan.ExecutingCommandFinished += (sender, e) => End("end", e);
         _galnoVan.ExecutingCommandError += (sender, e) => End("error", e);
      }

      public void Dispose()
      {
         _galnoVan.Dispose();
         // Recursive delete also removes the engine log files and any page files that were left
         // behind.
         Directory.Delete(_folder, true);
      }

      [Fact]
      public void InitializeStartsTheGivenNumberOfCores()
      {
         // Two cores and three commands of 30 pages each (at least 600 ms each), so C has to wait
         // for a free core.
         _galnoVan.Initialize(2, false, null, _folder, false);
         string file = Write(Pages(30));
         foreach (string name in new[] { "A", "B", "C" })
         {
            _galnoVan.AddCommandFromParameter(Traced(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCall) { FilePath = file }, name));
         }

         TakeEnded(3);
         string[] log = Log();
         // Every "run" line before the first "end" was logged while neither core had yet finished.
         int firstEnd = Array.FindIndex(log, x => x.StartsWith("end"));
         // Traced logs "run" once per page, so Distinct collapses the repeats; only A and B may
         // have started at that point.
         Assert.Equal(new[] { "run A", "run B" }, log.Take(firstEnd).Distinct().OrderBy(x => x));
         Assert.Contains("run C", log.Skip(firstEnd));
      }

      [Fact]
      public void InitializeRejectsWrongCalls()
      {
         var parameter = new LantavoGffCommandParameterHistogram();
         Assert.Throws<InvalidOperationException>(() => _galnoVan.AddCommandFromParameter(parameter));
         Assert.Throws<InvalidOperationException>(() => _galnoVan.ClearAllCommands());
         Assert.Throws<InvalidOperationException>(() => _galnoVan.ProcessNextCommand());
         Assert.Throws<InvalidOperationException>(() => _galnoVan.RequestCoreForScanner());
         // A core count of zero is rejected before any engine is started.
         Assert.Throws<ArgumentException>(() => _galnoVan.Initialize(0, false, null, null, false));

         string engine = LantavoGraphicsEngineFactoryFactory.ClientProcessPath();
         // Hiding the executable makes Initialize fail with the missing file as the inner
         // exception; the finally block restores it so later tests still find the engine.
         File.Move(engine, engine + ".moved");
         try
         {
            var error = Assert.Throws<InvalidOperationException>(() => _galnoVan.Initialize(1, false, null, null, false));
            Assert.IsType<FileNotFoundException>(error.InnerException);
         }
         finally
         {
            File.Move(engine + ".moved", engine);
         }

         _galnoVan.Initialize(1, false, null, _folder, false);
         // A second Initialize on cores that are already running is refused.
         Assert.Throws<InvalidOperationException>(() => _galnoVan.Initialize(1, false, null, null, false));
         _galnoVan.Dispose();
         Assert.Throws<ObjectDisposedException>(() => _galnoVan.AddCommandFromParameter(parameter));
         Assert.Throws<ObjectDisposedException>(() => _galnoVan.Initialize(1, false, null, null, false));
      }

      [Fact]
      public void EachCommandTypeGivesItsResultFromTheFile()
      {
         _galnoVan.Initialize(2, false, null, _folder, true);
         // Two pages split by the form feed: page 0 is "ab","cde" (3 wide, 2 high) and page 1 is
         // "xy" (2x1), 3 rows in all and 11 bytes.
         string file = Write("ab\ncde\n\fxy\n");
         var events = new ConcurrentQueue<string>();
         var progress = new ConcurrentQueue<double>();
         var status = new BlockingCollection<string>();
         var psPages = new ConcurrentQueue<string>();
         _galnoVan.ScannerStatusReceived += (sender, e) => status.Add(e.ScannerStatus);
         _galnoVan.ExecutingCommandMultipagePs += (sender, e) =>
         {
            psPages.Enqueue(e.PageIndex + " " + File.ReadAllText(e.PageFilePath));
            // The engine writes a PostScript file for each page into the temp folder; the handler
            // reads it and deletes it.
            File.Delete(e.PageFilePath);
         };
         EventHandler<LantavoExecutingCommandGraphicsDataInitEventArgs> dataInit = (sender, e) =>
            events.Enqueue(e.Command.CommandType + " format " + e.DataFormat.Width + "x" + e.DataFormat.Height);
         EventHandler<LantavoExecutingCommandGraphicsDataEventArgs> data = (sender, e) =>
            events.Enqueue(e.Command.CommandType + " data '" + Encoding.ASCII.GetString(e.Data) + "'" + (e.EndOfData ? " end" : string.Empty));

         var commands = new LantavoGffCommandParameter[]
         {
            new LantavoGffCommandParameterSizeDetect
            {
               SizeDetectInitEventHandler = (sender, e) => events.Enqueue("pages " + e.FileDetail.PageCount),
               SizeDetectPageFinishedEventHandler = (sender, e) => events.Enqueue("page " + e.IndexWithinPageDetails + " " + e.PageDetail.Width + "x" + e.PageDetail.Height),
               SizeDetectFinishedEventHandler = (sender, e) => events.Enqueue("detected " + string.Join(",", e.FileDetail.PageDetails.Select(x => x.Width + "x" + x.Height)) + " log " + File.Exists(e.LogFile)),
               ProgressEventHandler = (sender, e) => progress.Enqueue(e.Progress)
            },
            new LantavoGffCommandParameterHistogram(),
            new LantavoGffCommandParameterPreview { GraphicsDataWidth = 4, DataInitEventHandler = dataInit, DataReceivedEventHandler = data },
            new LantavoGffCommandParameterScan { DataInitEventHandler = dataInit, DataReceivedEventHandler = data },
            new LantavoGffCommandParameterPreviewTiles(),
            new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCall),
            new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCallMultipagePs),
            new LantavoGffCommandParameterPrint { CostTrackingEventHandler = (sender, e) => events.Enqueue("cost " + e.PrintObjectId + " " + e.CostTrackingData) },
            new LantavoGffCommandParameterScanner { ScannerCommand = LantavoScannerCommand.NotifyReady },
         };
         foreach (var parameter in commands)
         {
            parameter.FilePath = file;
            _galnoVan.AddCommandFromParameter(parameter);
         }

         // Keyed by command type, so each of the nine types here must appear exactly once.
         var results = TakeEnded(commands.Length).ToDictionary(x => x.Command.CommandType, x => x.Result);
         Assert.All(Log(), x => Assert.StartsWith("end", x));
         int[] histogram = (int[])results[LantavoGffCommandType.CreateHistogram];
         // Counting bytes: '\n' occurs three times, '\f' once, and 'a' and 'y' once each.
         Assert.Equal(new[] { 3, 1, 1, 1 }, new[] { histogram['\n'], histogram['\f'], histogram['a'], histogram['y'] });
         Assert.Equal(Encoding.ASCII.GetByteCount("ab\ncde\n\fxy\n"), histogram.Sum());
         // Two pages report 0.5 and then 1.0 after each page; the test also expects a leading 0.0
         // before the first page.
         Assert.Equal(new[] { 0.0, 0.5, 1.0 }, progress);
         // The handlers run on several cores, so both sides are sorted before comparing. Preview
         // pads each row to the given width of 4, Scan uses the longest line (3), and cost counts
         // non-whitespace characters per page: "ab"+"cde" gives 5 and "xy" gives 2.
         Assert.Equal(new[]
         {
            "pages 2", "page 0 3x2", "page 1 2x1", "detected 3x2,2x1 log True",
            "Preview format 4x3", "Preview data 'ab  '", "Preview data 'cde '", "Preview data 'xy  ' end",
            "Scan format 3x3", "Scan data 'ab '", "Scan data 'cde'", "Scan data 'xy ' end",
            "cost 0 5", "cost 1 2"
         }.OrderBy(x => x), events.OrderBy(x => x));
         Assert.Equal(2, psPages.Count);
         // PageIndex is zero-based, so "1" is the second page, whose only line is drawn by "(xy)
         // show".
         Assert.Contains(psPages, x => x.StartsWith("1 %!PS") && x.Contains("(xy) show"));
         // The NotifyReady scanner command answers "Ready".
         Assert.Equal("Ready", status.Take());
         Assert.NotEmpty(Directory.GetFiles(_folder, "*.log"));
      }

      [Fact]
      public void MissingInputFileGivesExecutingCommandError()
      {
         _galnoVan.Initialize(1, false, null, _folder, false);
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterHistogram { FilePath = Path.Combine(_folder, "missing.txt") });

         var error = TakeEnded(1).Single();
         Assert.Equal("error", Log().Single().Split(' ')[0]);
         // The engine's IO error message names the file, and the test expects it inside the
         // failure exception.
         Assert.Contains("missing.txt", Assert.IsType<LantavoGffCallFailedException>(error.Result).Message);
      }

      [Fact]
      public void LowerJobRankRunsFirstAndEqualRanksKeepArrivalOrder()
      {
         _galnoVan.Initialize(1, false, null, _folder, false);
         string file = Write(Pages(10));
         // The next command starts from inside the finished event, on the core that just became free.
         _galnoVan.ExecutingCommandFinished += (sender, e) =>
         {
            if ("long".Equals(e.Command.CommandParameter.Tag))
            {
               // Without this call, the commands queued behind "long" would not be started once it
               // finishes.
               _galnoVan.ProcessNextCommand();
            }
         };
         _galnoVan.AddCommandFromParameter(Traced(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCall) { FilePath = file, JobRank = 9 }, "long"));
         // Waits until "long" holds the only core, so A, B and C are all queued before any of them
         // can start.
         WaitFor("run long");
         foreach (var (name, rank) in new[] { ("A", 5), ("B", 1), ("C", 5) })
         {
            _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterHistogram { FilePath = file, JobRank = rank, Tag = name });
         }

         // B has the lowest rank and goes first; A and C share rank 5 and keep the order they were
         // added in.
         Assert.Equal(new[] { "long", "B", "A", "C" }, TakeEnded(4).Select(x => x.Command.CommandParameter.Tag));
      }

      [Fact]
      public void ClearAllCommandsRemovesQueuedCommands()
      {
         // Engines refuse a data path that does not exist, so no core initializes and all commands stay queued.
         _galnoVan.Initialize(1, false, Path.Combine(_folder, "missing"), _folder, false);
         var canceled = new List<long>();
         _galnoVan.ExecutingCommandCanceled += (sender, e) => canceled.Add(e.Command.ReferenceId);
         // Reference ids include a duplicate 1, so clearing by id must remove both commands.
         foreach (long referenceId in new long[] { 1, 2, 1, 3, 4, 5 })
         {
            _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterHistogram { FilePath = _folder }, referenceId);
         }

         Assert.Equal(2, _galnoVan.ClearAllCommands(1));
         // Of the ids left (2, 3, 4, 5), only 5 matches the predicate.
         Assert.Equal(1, _galnoVan.ClearAllCommands(x => x.ReferenceId > 4));
         Assert.Equal(0, _galnoVan.ClearAllCommands(7));
         Assert.Equal(new long[] { 1, 1, 5 }, canceled);
         // The three left (2, 3, 4) are removed, yet the canceled list stays at three entries, so
         // clearing everything raises no canceled event here.
         Assert.Equal(3, _galnoVan.ClearAllCommands());
         Assert.Equal(3, canceled.Count);
         Assert.Equal(0, _galnoVan.ClearAllCommands());
         // Gives a core time to wrongly run something; the empty log shows nothing ran or ended.
         Thread.Sleep(500);
         Assert.Empty(Log());
      }

      [Fact]
      public void HandlersInterruptRunningCommands()
      {
         // Three cores, so all three commands run at once and each is interrupted by its own
         // handler.
         _galnoVan.Initialize(3, false, null, _folder, false);
         string file = Write(Pages(20));
         var psPages = 0;
         var rows = 0;
         _galnoVan.ExecutingCommandMultipagePs += (sender, e) =>
         {
            Interlocked.Increment(ref psPages);
            File.Delete(e.PageFilePath);
            // Asks to interrupt on the first page, so the test expects fewer PS pages than the 20
            // in the file.
            e.DoInterrupt = true;
         };
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCallMultipagePs) { FilePath = file });
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCall)
         {
            FilePath = file, ProgressEventHandler = (sender, e) => e.DoInterrupt = e.Progress > 0
         });
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterPreview
         {
            FilePath = file, GraphicsDataWidth = 8, DataReceivedEventHandler = (sender, e) =>
            {
               Interlocked.Increment(ref rows);
               // Setting EndOfData from the handler is expected to end the preview as a failure
               // before all 20 rows arrive.
               e.EndOfData = true;
            }
         });

         var ended = TakeEnded(3);
         Assert.All(ended, x => Assert.IsType<LantavoGffCallFailedException>(x.Result));
         Assert.Equal(new[] { "error GffCall", "error GffCallMultipagePs", "error Preview" }, ended.Select(x => "error " + x.Command.CommandType).OrderBy(x => x));
         Assert.InRange(psPages, 1, 19);
         Assert.InRange(rows, 1, 19);
      }

      [Fact]
      public void EngineDyingMidCommandGivesErrorAndANewCore()
      {
         // Engines that were already running are excluded, so only this scheduler's engine gets
         // killed.
         var before = EngineIds();
         _galnoVan.Initialize(1, false, null, _folder, false);
         string file = Write(Pages(20));
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCall)
         {
            FilePath = file, ProgressEventHandler = (sender, e) =>
            {
               // Kills the engine once the first page is done, which is while the command is still
               // running.
               if (e.Progress > 0)
               {
                  foreach (int id in EngineIds().Except(before))
                  {
                     Process.GetProcessById(id).Kill();
                  }
               }
            }
         });

         Assert.IsType<LantavoGffCallFailedException>(TakeEnded(1).Single().Result);
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterHistogram { FilePath = file });
         // A histogram result shows that the second command ran on a core started after the kill.
         Assert.IsType<int[]>(TakeEnded(1).Single().Result);
         Assert.Equal(new[] { "error", "end" }, Log().Select(x => x.Split(' ')[0]));
      }

      [Fact]
      public void QueuedCommandsRunOnTheCoresOfTheNextInitialize()
      {
         // The engine refuses the data path that does not exist, so the histogram stays queued;
         // Stop and a new Initialize are expected to keep it and run it.
         _galnoVan.Initialize(1, false, Path.Combine(_folder, "missing"), _folder, false);
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterHistogram { FilePath = Write("x") });
         _galnoVan.Stop();
         _galnoVan.Initialize(1, false, null, _folder, false);

         // The file is the single byte 'x', so its count is 1.
         Assert.Equal(1, ((int[])TakeEnded(1).Single().Result)['x']);
      }

      [Fact]
      public void ScannerCommandsRunOnTheScannerCoreOnly()
      {
         _galnoVan.Initialize(1, false, null, _folder, false);
         // Requested twice on a single normal core; the test then checks that B still waits for A.
         _galnoVan.RequestCoreForScanner();
         _galnoVan.RequestCoreForScanner();
         string file = Write(Pages(15));
         _galnoVan.ScannerStatusReceived += (sender, e) => Note("status " + e.ScannerStatus);
         _galnoVan.AddCommandFromParameter(Traced(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCall) { FilePath = file }, "A"));
         _galnoVan.AddCommandFromParameter(Traced(new LantavoGffCommandParameterEngineCall(LantavoGffCommandType.GffCall) { FilePath = file }, "B"));
         WaitFor("run A");
         // Rank -1 puts it ahead of B, yet it must run on the scanner core while A still runs.
         _galnoVan.AddCommandFromParameter(new LantavoGffCommandParameterScanner { FilePath = file, ScannerCommand = LantavoScannerCommand.Scan, JobRank = -1 });

         TakeEnded(3);
         string[] log = Log();
         // "Scanned" comes before A ends, so the scanner command did not wait for the normal core.
         Assert.True(Array.IndexOf(log, "status Scanned") < Array.IndexOf(log, "end A"), string.Join(", ", log));
         // B starts only after A ends, so the scanner core did not take the normal command B.
         Assert.True(Array.IndexOf(log, "end A") < Array.IndexOf(log, "run B"), string.Join(", ", log));
      }

      [Fact]
      public void InitializeEndsIdleEngines()
      {
         // No one serves this pipe name, so this engine blocks in Connect and stays idle until
         // something ends it.
         using (var stray = Process.Start(LantavoGraphicsEngineFactoryFactory.ClientProcessPath(), "NoCoreServesThisPipe Stray \"" + _folder + "\""))
         {
            // Passing true for the second argument is expected to end such idle engine processes.
            _galnoVan.Initialize(1, true, null, _folder, false);

            Assert.True(stray.WaitForExit(5000));
         }
      }

      private static string Pages(int count)
      {
         // Each page is one line, "page 1" to "page N", so N pages take about N times 20 ms on the
         // engine.
         return string.Join("\f", Enumerable.Range(1, count).Select(x => "page " + x));
      }

      private static int[] EngineIds()
      {
         return Process.GetProcessesByName(EngineName).Select(x => x.Id).ToArray();
      }

      private LantavoGffCommandParameter Traced(LantavoGffCommandParameter parameter, string name)
      {
         parameter.Tag = name;
         // Replaces any progress handler already set. Skips the 0.0 report, so "run" means the
         // engine has finished at least one page.
         parameter.ProgressEventHandler = (sender, e) =>
         {
            if (e.Progress > 0)
            {
               Note("run " + name);
            }
         };
         return parameter;
      }

      private string Write(string text)
      {
         // A GUID file name keeps files from several writes in one test apart.
         string path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".txt");
         File.WriteAllText(path, text);
         return path;
      }

      private void End(string kind, LantavoExecutingCommandEventArgs e)
      {
         Note(kind + " " + e.Command.CommandParameter.Tag);
         _ended.Add(e);
      }

      private void Note(string line)
      {
         lock (_log)
         {
            _log.Add(line);
         }
      }

      private string[] Log()
      {
         lock (_log)
         {
            return _log.ToArray();
         }
      }

      private void WaitFor(string line)
      {
         // The message names the missing line when the timeout runs out.
         Assert.True(SpinWait.SpinUntil(() => Log().Contains(line), Timeout), line);
      }

      private List<LantavoExecutingCommandEventArgs> TakeEnded(int count)
      {
         var ended = new List<LantavoExecutingCommandEventArgs>();
         while (ended.Count < count)
         {
            // Each missing end costs up to the full timeout before the test fails.
            Assert.True(_ended.TryTake(out var e, Timeout), "a command did not end");
            ended.Add(e);
         }

         return ended;
      }
   }
}
