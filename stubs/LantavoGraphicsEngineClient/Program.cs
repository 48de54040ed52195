// Stand-in for the graphics engine client. The real engine is a renderer and is not rebuilt here;
// this program lets the library run: it answers a graphics core's commands over its named pipe
// with results computed from the input file read as text, one page per form feed.
namespace De.Lantavo.GraphicsEngineClient
{
   using De.Lantavo.GraphicsEngine;
   using De.Lantavo.GraphicsEngine.Ipc;
   using System;
   using System.Collections.Concurrent;
   using System.Collections.Generic;
   using System.Globalization;
   using System.IO;
   using System.IO.Pipes;
   using System.Linq;
   using System.Text;
   using System.Threading;

   /// <summary>
   /// Stand-in graphics engine client; command line: pipeName prefix "tempFolder".
   /// </summary>
   internal static class Program
   {
      /// <summary>
      /// The pause between two steps of a command, in milliseconds.
      /// </summary>
      private const int STEP_MILLISECONDS = 20;

      /// <summary>
      /// The commands waiting for the worker.
      /// </summary>
      private static readonly BlockingCollection<LantavoIpcCommand> Commands = new BlockingCollection<LantavoIpcCommand>();

      /// <summary>
      /// The lines of the running command's log.
      /// </summary>
      private static readonly List<string> Log = new List<string>();

      /// <summary>
      /// The lock for <see cref="_interruptedInfo"/>.
      /// </summary>
      private static readonly object InterruptLock = new object();

      /// <summary>
      /// The identifier of the command to interrupt.
      /// </summary>
      private static Guid _interruptedInfo;

      /// <summary>
      /// The pipe to the graphics core.
      /// </summary>
      private static NamedPipeClientStream _pipe;

      /// <summary>
      /// The pipe and application domain name prefix.
      /// </summary>
      private static string _prefix;

      /// <summary>
      /// The temp folder.
      /// </summary>
      private static string _tempFolder;

      /// <summary>
      /// The debug path given by the init command.
      /// </summary>
      private static string _debugPath;

      /// <summary>
      /// Whether the log has a line per reply.
      /// </summary>
      private static bool _verbose;

      /// <summary>
      /// Connects to the pipe, hands commands to the worker and notes interrupts until the pipe closes.
      /// </summary>
      /// <param name="args">The pipe name, the prefix and the temp folder.</param>
      private static void Main(string[] args)
      {
         _prefix = args[1];
         _tempFolder = args[2];
         _pipe = new NamedPipeClientStream(".", args[0], PipeDirection.InOut, PipeOptions.Asynchronous);
         _pipe.Connect();
         new Thread(Work) { IsBackground = true }.Start();
         try
         {
            LantavoIpcCommand command;
            while ((command = LantavoIpcCommand.Read(_pipe)) != null)
            {
               if (command is LantavoIpcCommandInterruptGff)
               {
                  lock (InterruptLock)
                  {
                     _interruptedInfo = command.Info;
                  }
               }
               else
               {
                  Commands.Add(command);
               }
            }
         }
         catch (IOException)
         {
            // The pipe broke: the program ends as when it closed.
         }
      }

      /// <summary>
      /// Answers the commands one at a time.
      /// </summary>
      private static void Work()
      {
         try
         {
            foreach (LantavoIpcCommand command in Commands.GetConsumingEnumerable())
            {
               Execute(command);
            }
         }
         catch (IOException)
         {
            // The pipe broke: the main thread ends the program.
         }
      }

      /// <summary>
      /// Answers one command.
      /// </summary>
      /// <param name="command">The command.</param>
      private static void Execute(LantavoIpcCommand command)
      {
         var init = command as LantavoIpcCommandInit;
         if (init != null)
         {
            _debugPath = init.DebugPath;
            _verbose = init.Verbose;
            Send(new LantavoIpcReplyCommandFinished { Success = init.DataPath == null || Directory.Exists(init.DataPath) }, init.Info);
            return;
         }

         var scanner = command as LantavoIpcCommandScanner;
         if (scanner != null)
         {
            Send(new LantavoIpcReplyScannerStatus { ScannerStatus = scanner.ScannerCommand == LantavoScannerCommand.NotifyReady ? "Ready" : "Scanned" }, scanner.Info);
            return;
         }

         var fileCommand = (LantavoIpcCommandFile)command;
         byte[] bytes;
         try
         {
            bytes = File.ReadAllBytes(fileCommand.FilePath);
         }
         catch (IOException ex)
         {
            Send(new LantavoIpcReplyError { Message = ex.Message }, command.Info);
            return;
         }

         Log.Clear();
         List<string[]> pages = Encoding.UTF8.GetString(bytes).Replace("\r\n", "\n").Split('\f').Select(x => x.TrimEnd('\n').Split('\n')).ToList();
         var pageDetails = new List<LantavoPageDetail>();
         bool completed = Run(fileCommand, pages, pageDetails);
         string logFile = WriteLog(fileCommand, completed ? "completed" : "interrupted");
         if (!completed)
         {
            Send(new LantavoIpcReplyCommandFinished { Success = false, LogFile = logFile }, command.Info);
         }
         else if (command is LantavoIpcCommandSizeDetect)
         {
            var fileDetail = new LantavoFileDetail { PageCount = pages.Count, PageDetails = pageDetails };
            Send(new LantavoIpcReplySizeDetect { Complete = true, FileDetail = fileDetail, LogFile = logFile }, command.Info);
         }
         else if (command is LantavoIpcCommandHistogram)
         {
            var counts = new int[256];
            foreach (byte value in bytes)
            {
               counts[value]++;
            }

            Send(new LantavoIpcReplyHistogramFinished { Counts = counts, LogFile = logFile }, command.Info);
         }
         else
         {
            Send(new LantavoIpcReplyCommandFinished { Success = true, LogFile = logFile }, command.Info);
         }
      }

      /// <summary>
      /// Sends a command's replies page by page, with its progress after each page.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="pages">The lines of each page.</param>
      /// <param name="pageDetails">Receives the page sizes of a size detection.</param>
      /// <returns><c>false</c> if the command was interrupted.</returns>
      private static bool Run(LantavoIpcCommandFile command, List<string[]> pages, List<LantavoPageDetail> pageDetails)
      {
         Guid info = command.Info;
         if (command is LantavoIpcCommandSizeDetect)
         {
            Send(new LantavoIpcReplySizeDetect { FileDetail = new LantavoFileDetail { PageCount = pages.Count } }, info);
         }

         var preview = command as LantavoIpcCommandPreview;
         int width = preview != null ? preview.GraphicsDataWidth : command is LantavoIpcCommandScan ? pages.SelectMany(x => x).Max(x => x.Length) : 0;
         int rows = pages.Sum(x => x.Length);
         int rowsSent = 0;
         if (width > 0)
         {
            Send(new LantavoIpcReplyGraphicsDataInit { DataFormat = new LantavoGraphicsDataFormat { Width = width, Height = rows } }, info);
         }

         for (int index = 0; index < pages.Count; index++)
         {
            string[] lines = pages[index];
            if (!Step(info))
            {
               return false;
            }

            if (command is LantavoIpcCommandSizeDetect)
            {
               var pageDetail = new LantavoPageDetail { Width = lines.Max(x => x.Length), Height = lines.Length };
               pageDetails.Add(pageDetail);
               Send(new LantavoIpcReplyPageDetail { PageDetail = pageDetail, IndexWithinPageDetails = index }, info);
            }
            else if (command is LantavoIpcCommandGffCallMultipagePs)
            {
               string pageFilePath = Path.Combine(_tempFolder, string.Format(CultureInfo.InvariantCulture, "{0}{1:N}_{2}.ps", _prefix, info, index + 1));
               File.WriteAllText(pageFilePath, PostScriptPage(lines));
               Send(new LantavoIpcReplyMultipagePs { PageFilePath = pageFilePath, PageIndex = index }, info);
            }
            else if (command is LantavoIpcCommandGffCallPrint)
            {
               Send(new LantavoIpcReplyCostTrackingData { CostTrackingData = lines.Sum(x => x.Count(c => !char.IsWhiteSpace(c))), PrintObjectId = index }, info);
            }

            for (int row = 0; width > 0 && row < lines.Length; row++)
            {
               if (rowsSent > 0 && !Step(info))
               {
                  return false;
               }

               rowsSent++;
               byte[] data = Encoding.Latin1.GetBytes(lines[row].PadRight(width).Substring(0, width));
               Send(new LantavoIpcReplyGraphicsData { Data = data, EndOfData = rowsSent == rows }, info);
            }

            Send(new LantavoIpcReplyProgress { Progress = (index + 1.0) / pages.Count }, info);
         }

         return true;
      }

      /// <summary>
      /// Pauses between two steps of a command.
      /// </summary>
      /// <param name="info">The identifier of the command.</param>
      /// <returns><c>false</c> if the command is to be interrupted.</returns>
      private static bool Step(Guid info)
      {
         Thread.Sleep(STEP_MILLISECONDS);
         lock (InterruptLock)
         {
            return _interruptedInfo != info;
         }
      }

      /// <summary>
      /// Sends a reply that belongs to a command.
      /// </summary>
      /// <param name="reply">The reply.</param>
      /// <param name="info">The identifier of the command.</param>
      private static void Send(LantavoIpcCommand reply, Guid info)
      {
         reply.Info = info;
         reply.Write(_pipe);
         if (_verbose)
         {
            Log.Add("Sent " + reply.GetType().Name);
         }
      }

      /// <summary>
      /// Writes the log of a command, in the debug path when given, else in the temp folder.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="result">The command's result.</param>
      /// <returns>The path of the log file.</returns>
      private static string WriteLog(LantavoIpcCommandFile command, string result)
      {
         string folder = string.IsNullOrEmpty(_debugPath) ? _tempFolder : _debugPath;
         string logFile = Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "{0}{1:N}.log", _prefix, command.Info));
         Log.Insert(0, string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2}", command.GetType().Name, command.FilePath, result));
         File.WriteAllLines(logFile, Log);
         return logFile;
      }

      /// <summary>
      /// Makes a minimal PostScript page that shows the lines.
      /// </summary>
      /// <param name="lines">The lines of the page.</param>
      /// <returns>The PostScript text.</returns>
      private static string PostScriptPage(string[] lines)
      {
         var text = new StringBuilder("%!PS\n/Courier findfont 10 scalefont setfont\n");
         for (int index = 0; index < lines.Length; index++)
         {
            string escaped = lines[index].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            text.AppendFormat(CultureInfo.InvariantCulture, "72 {0} moveto ({1}) show\n", 760 - (12 * index), escaped);
         }

         return text.Append("showpage\n").ToString();
      }
   }
}
