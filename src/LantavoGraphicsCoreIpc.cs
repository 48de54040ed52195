namespace De.Lantavo.GraphicsEngine
{
   using Common;
   using Ipc;
   using System;
   using System.Diagnostics;
   using System.Diagnostics.CodeAnalysis;
   using System.Globalization;
   using System.IO;
   using System.Threading;
   using System.Threading.Tasks;

   /// <summary>
   /// Commands the graphics core.
   /// </summary>
   internal class LantavoGraphicsCoreIpc : ILantavoGraphicsCoreInstance, IDisposable
   {
      /// <summary>
      /// The chars to trim.
      /// </summary>
      private static readonly char[] CHARS_TO_TRIM = new[] { '\\' };

      /// <summary>
      /// The ipc server.
      /// </summary>
      private readonly LantavoIpcServer _ipcServer;

      /// <summary>
      /// The verbose.
      /// </summary>
      private readonly bool _verbose;

      /// <summary>
      /// The graphics engine data path.
      /// </summary>
      private readonly string _graphicsEngineDataPath;

      /// <summary>
      /// The graphics engine debug path.
      /// </summary>
      private readonly string _graphicsEngineDebugPath;

      /// <summary>
      /// The current command GUID.
      /// </summary>
      private Guid _currentCommandGuid;

      /// <summary>
      /// The start ticks.
      /// </summary>
      private long _startTicks;

      /// <summary>
      /// The _processhandlerlock.
      /// </summary>
      private readonly ReaderWriterLockSlim _processhandlerlock = new ReaderWriterLockSlim();

      /// <summary>
      /// The _disposed.
      /// </summary>
      private bool _disposed;

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGraphicsCoreIpc" /> class.
      /// </summary>
      /// <param name="gffPipeAndAppDomainNamePrefix">The GFF pipe and application domain name prefix.</param>
      /// <param name="id">The identifier.</param>
      /// <param name="graphicsEngineDataPath">The graphics engine data path.</param>
      /// <param name="graphicsEngineDebugPath">The graphics engine debug path.</param>
      /// <param name="verbose">if set to <c>true</c> [verbose].</param>
      [LantavoTraceEntryExit]
      public LantavoGraphicsCoreIpc(string gffPipeAndAppDomainNamePrefix, int id, string graphicsEngineDataPath, string graphicsEngineDebugPath, bool verbose)
      {
         this.Id = id;
         this._graphicsEngineDataPath = graphicsEngineDataPath;
         this._graphicsEngineDebugPath = graphicsEngineDebugPath;
         this._verbose = verbose;
         this.Initialized = false;

         // The pipe name joins the prefix, the core id and the host process id. For example,
         // prefix X, id 2 and pid 1234 give XGffPipe2.1234. The process id keeps pipes apart when
         // several host processes run at once.
         var pipeName = string.Format(CultureInfo.InvariantCulture, "{0}GffPipe{1}.{2}", gffPipeAndAppDomainNamePrefix, id, Process.GetCurrentProcess().Id);
         this._ipcServer = new LantavoIpcServer();
         // Handlers are attached before Start, so a connect or a failure that happens during
         // start-up is not missed.
         this._ipcServer.DataReceived += this.HandleClientResponse;
         this._ipcServer.ClientConnected += this.HandleClientConnect;
         this._ipcServer.ConnectionFailed += this.HandleClientDisconnect;
         string tempFolderPath = LantavoNewTools.GetTempPath();
         // The trailing backslash is trimmed before quoting. Under the usual Windows argument
         // rules, a backslash directly before a closing quote escapes it. For example, C:\Temp\
         // becomes "C:\Temp".
         if (tempFolderPath.EndsWith(new string(CHARS_TO_TRIM)))
         {
            tempFolderPath = tempFolderPath.TrimEnd(CHARS_TO_TRIM);
         }

         tempFolderPath = "\"" + tempFolderPath + "\"";
         // The engine client receives the prefix and the quoted temp folder as its command line.
         // Without the quotes, a path containing spaces would split into several arguments.
         this._ipcServer.Start(LantavoGraphicsEngineFactoryFactory.ClientProcessPath(), pipeName, gffPipeAndAppDomainNamePrefix + " " + tempFolderPath);
      }

      /// <summary>
      /// Occurs when [core failed].
      /// </summary>
      public event EventHandler<EventArgs> CoreFailed;

      /// <summary>
      /// Occurs when [core initialized].
      /// </summary>
      public event EventHandler<EventArgs> CoreInitialized;

      /// <summary>
      /// Occurs when [executing command finished].
      /// </summary>
      public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandFinished;

      /// <summary>
      /// Occurs when [executing command error].
      /// </summary>
      public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandError;

      /// <summary>
      /// Occurs when [executing command cost tracking].
      /// </summary>
      public event EventHandler<LantavoExecutingCommandCostTrackingEventArgs> ExecutingCommandCostTracking;

      /// <summary>
      /// Occurs when [executing command progress].
      /// </summary>
      public event EventHandler<LantavoExecutingCommandProgressEventArgs> ExecutingCommandProgress;

      /// <summary>
      /// Occurs when [executing command multipage PS].
      /// </summary>
      public event EventHandler<LantavoExecutingCommandMultipagePsEventArgs> ExecutingCommandMultipagePs;

      /// <summary>
      /// Occurs when [executing command graphics data].
      /// </summary>
      public event EventHandler<LantavoExecutingCommandGraphicsDataEventArgs> ExecutingCommandGraphicsData;

      /// <summary>
      /// Occurs when [executing command graphics data initialize].
      /// </summary>
      public event EventHandler<LantavoExecutingCommandGraphicsDataInitEventArgs> ExecutingCommandGraphicsDataInit;

      /// <summary>
      /// Occurs when [size detect init].
      /// </summary>
      public event EventHandler<LantavoFileDetailDetectEventArgs> SizeDetectInit;

      /// <summary>
      /// Occurs when [size detect finished].
      /// </summary>
      public event EventHandler<LantavoFileDetailDetectEventArgs> SizeDetectFinished;

      /// <summary>
      /// Occurs when [size detect page finished].
      /// </summary>
      public event EventHandler<LantavoPageDetailDetectEventArgs> SizeDetectPageFinished;

      /// <summary>
      /// Occurs when [scanner status received].
      /// </summary>
      public event EventHandler<LantavoScannerStatusEventArgs> ScannerStatusReceived;

      /// <summary>
      /// Gets the current command.
      /// </summary>
      /// <value>
      /// The current command.
      /// </value>
      public LantavoGffCommand CurrentCommand { get; private set; }

      /// <summary>
      /// Gets or sets a value indicating whether this <see cref="LantavoGraphicsCoreIpc" /> is busy.
      /// </summary>
      /// <value>
      ///   <c>true</c> if busy; otherwise, <c>false</c>.
      /// </value>
      public bool Busy { get; set; }

      /// <summary>
      /// Gets a value indicating whether this <see cref="LantavoGraphicsCoreIpc" /> is initialized.
      /// </summary>
      /// <value>
      ///   <c>true</c> if initialized; otherwise, <c>false</c>.
      /// </value>
      public bool Initialized { get; private set; }

      /// <summary>
      /// Gets the identifier.
      /// </summary>
      /// <value>
      /// The identifier.
      /// </value>
      public int Id { get; private set; }

      /// <summary>
      /// Executes the command asynchron.
      /// </summary>
      /// <param name="gffCommand">The GFF command.</param>
      /// <exception cref="ArgumentNullException"><paramref name="gffCommand"/></exception>
      /// <exception cref="InvalidOperationException">
      /// </exception>
      [LantavoTraceEntryExit]
      public void ExecuteCommand(LantavoGffCommand gffCommand)
      {
         if (gffCommand == null)
         {
            throw new ArgumentNullException("gffCommand");
         }

         // Callers must claim the core by setting Busy before calling. This class never sets or
         // clears Busy.
         if (!this.Busy)
         {
            throw new InvalidOperationException("Graphics Core not set to be busy");
         }

         // Commands are rejected until the engine has answered the init request successfully.
         if (!this.Initialized)
         {
            throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat(LantavoCommonResource.SingletonNotInitialized, this.GetType().FullName));
         }

         // A leftover command is only traced and then replaced. Its handlers stay subscribed until
         // that command is unregistered.
         if (this.CurrentCommand != null)
         {
            LantavoTracer.TraceWarning("Unexpected current command. Should be null but is {0}", this.CurrentCommand.CommandType);
         }

         this.CurrentCommand = gffCommand;

         // Execution runs on the thread pool, so this method returns before the request is sent.
         // Results arrive only through the events.
         Task.Run(
             () =>
             {
                this.DoExecuteCommand(gffCommand);
             });
      }

      /// <summary>
      /// Disposes this instance.
      /// </summary>
      [LantavoTraceEntryExit]
      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Raises the <see cref="CoreFailed" /> event.
      /// </summary>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnCoreFailed(EventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.CoreFailed, this, e);
      }

      /// <summary>
      /// Raises the <see cref="CoreInitialized" /> event.
      /// </summary>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnCoreInitialized(EventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.CoreInitialized, this, e);
      }

      /// <summary>
      /// Raises the <see cref="ExecutingCommandFinished" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnExecutingCommandFinished(LantavoExecutingCommandEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ExecutingCommandFinished, this, e);
      }

      /// <summary>
      /// Raises the <see cref="ExecutingCommandError" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnExecutingCommandError(LantavoExecutingCommandEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ExecutingCommandError, this, e);
      }

      /// <summary>
      /// Raises the <see cref="ExecutingCommandCostTracking" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnExecutingCommandCostTracking(LantavoExecutingCommandCostTrackingEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ExecutingCommandCostTracking, this, e);
      }

      /// <summary>
      /// Raises the <see cref="ExecutingCommandProgress" /> event and interrupts the command if requested.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnExecutingCommandProgress(LantavoExecutingCommandProgressEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ExecutingCommandProgress, this, e);
         // Handlers ask for an interrupt by setting DoInterrupt. The interrupt carries the Guid
         // current at send time, so it targets the command being executed. This also runs for the
         // initial 0.0 progress raised from DoExecuteCommand, before the command's own Guid has
         // been assigned.
         if (e.DoInterrupt)
         {
            this._ipcServer.SendCommand(new LantavoIpcCommandInterruptGff(this._currentCommandGuid));
         }
      }

      /// <summary>
      /// Raises the <see cref="ExecutingCommandMultipagePs" /> event and interrupts the command if requested.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnExecutingCommandMultipagePs(LantavoExecutingCommandMultipagePsEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ExecutingCommandMultipagePs, this, e);
         if (e.DoInterrupt)
         {
            this._ipcServer.SendCommand(new LantavoIpcCommandInterruptGff(this._currentCommandGuid));
         }
      }

      /// <summary>
      /// Raises the <see cref="ExecutingCommandGraphicsData" /> event and interrupts the command if a handler ended the data.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnExecutingCommandGraphicsData(LantavoExecutingCommandGraphicsDataEventArgs e)
      {
         // Read EndOfData before raising the event. An interrupt is sent only when a handler flips
         // it from false to true. If the engine itself already marked the end, nothing is sent.
         bool endOfDataBefore = e.EndOfData;
         LantavoNewToolsPortable.Raise(this.ExecutingCommandGraphicsData, this, e);
         if (!endOfDataBefore && e.EndOfData)
         {
            this._ipcServer.SendCommand(new LantavoIpcCommandInterruptGff(this._currentCommandGuid));
         }
      }

      /// <summary>
      /// Raises the <see cref="ExecutingCommandGraphicsDataInit" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnExecutingCommandGraphicsDataInit(LantavoExecutingCommandGraphicsDataInitEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ExecutingCommandGraphicsDataInit, this, e);
      }

      /// <summary>
      /// Raises the <see cref="SizeDetectInit" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnSizeDetectInit(LantavoFileDetailDetectEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.SizeDetectInit, this, e);
      }

      /// <summary>
      /// Raises the <see cref="SizeDetectFinished" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnSizeDetectFinished(LantavoFileDetailDetectEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.SizeDetectFinished, this, e);
      }

      /// <summary>
      /// Raises the <see cref="SizeDetectPageFinished" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnSizeDetectPageFinished(LantavoPageDetailDetectEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.SizeDetectPageFinished, this, e);
      }

      /// <summary>
      /// Raises the <see cref="ScannerStatusReceived" /> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      private void OnScannerStatusReceived(LantavoScannerStatusEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ScannerStatusReceived, this, e);
      }

      /// <summary>
      /// Does the execute command.
      /// </summary>
      /// <param name="gffCommand">The GFF command.</param>
      [LantavoTraceEntryExit]
      private void DoExecuteCommand(LantavoGffCommand gffCommand)
      {
         if (gffCommand == null)
         {
            return;
         }

         // The write lock is held while the command is dispatched and its request is sent.
         // Completion replies take the same lock before clearing CurrentCommand and unsubscribing
         // handlers. So a fast reply cannot tear down the command while it is still being sent.
         // The lock uses the default no-recursion policy, so nothing that runs under it may enter
         // it again.
         this._processhandlerlock.EnterWriteLock();
         try
         {
            this._startTicks = DateTime.Now.Ticks;

            // Scan commands are left out of this trace.
            if (!gffCommand.IsScannerCommand(LantavoScannerCommand.Scan))
            {
               LantavoTracer.TraceInfo("GFF {0}, starting command of type {1}", this.Id, gffCommand.CommandType);
            }

            // The caller's progress handler is subscribed before the first event, so it always
            // sees 0.0 before any engine progress. UnregisterGffCommand removes it again when the
            // command ends.
            if (gffCommand.CommandParameter.ProgressEventHandler != null)
            {
               this.ExecutingCommandProgress += gffCommand.CommandParameter.ProgressEventHandler;
               this.OnExecutingCommandProgress(new LantavoExecutingCommandProgressEventArgs(gffCommand, 0.0D));
            }

            switch (gffCommand.CommandType)
            {
               case LantavoGffCommandType.FileProperties:
                  this.ExecuteGetFileDetails(gffCommand.CommandParameter as LantavoGffCommandParameterSizeDetect);
                  break;

               case LantavoGffCommandType.CreateHistogram:
                  this.ExecuteCreateHistogram(gffCommand.CommandParameter as LantavoGffCommandParameterHistogram);
                  break;

               case LantavoGffCommandType.Preview:
                  this.ExecuteCreatePreview(gffCommand.CommandParameter as LantavoGffCommandParameterPreview);
                  break;

               case LantavoGffCommandType.PreviewTiles:
                  this.ExecuteCreatePreviewTile(gffCommand.CommandParameter as LantavoGffCommandParameterPreviewTiles);
                  break;

               case LantavoGffCommandType.GffCall:
                  this.ExecuteGraphicsEngineCall(gffCommand.CommandParameter as LantavoGffCommandParameterEngineCall);
                  break;

               case LantavoGffCommandType.GffCallMultipagePs:
                  this.ExecuteGraphicsEngineCallMultipagePs(gffCommand.CommandParameter as LantavoGffCommandParameterEngineCall);
                  break;

               case LantavoGffCommandType.Scan:
                  this.ExecuteGraphicsEngineCallScan(gffCommand.CommandParameter as LantavoGffCommandParameterScan);
                  break;

               case LantavoGffCommandType.Print:
                  this.ExecutePrint(gffCommand.CommandParameter as LantavoGffCommandParameterPrint);
                  break;

               case LantavoGffCommandType.Scanner:
                  this.ExecuteScannerCommand(gffCommand.CommandParameter as LantavoGffCommandParameterScanner);
                  break;

               default:
                  LantavoTracer.TraceError("LantavoGraphicsCoreIpc {0} - ExecuteCommand : No Valid Type !", this.Id);
                  break;
            }
         }
         finally
         {
            this._processhandlerlock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Handles the client response.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="LantavoDataReceivedEventArgs"/> instance containing the event data.</param>
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "If there's no command... consider it an exception")]
      private void HandleClientResponse(object sender, LantavoDataReceivedEventArgs e)
      {
         try
         {
            var replyCommand = e.Command;

            // A mismatched Guid is only traced. The reply is still applied to whatever
            // CurrentCommand holds now, so routing depends on one command being in flight at a
            // time.
            if (replyCommand.Info != this._currentCommandGuid)
            {
               LantavoTracer.TraceError("Ipc Client sent reply with a Guid not matching the current command");
            }

            var command = this.CurrentCommand;
            if (command != null)
            {
               // ExecutionTime is refreshed on every reply and measured from the dispatch start,
               // in 100 ns ticks. For example, 25,000,000 ticks equal 2.5 seconds. The final value
               // is the time up to the reply that completes the command.
               command.ExecutionTime = new TimeSpan(DateTime.Now.Ticks - this._startTicks);
            }

            if (replyCommand is LantavoIpcReplyProgress)
            {
               var saveReply = (LantavoIpcReplyProgress)replyCommand;
               this.OnExecutingCommandProgress(new LantavoExecutingCommandProgressEventArgs(command, saveReply.Progress));
            }
            else if (replyCommand is LantavoIpcReplyMultipagePs)
            {
               var saveReply = (LantavoIpcReplyMultipagePs)replyCommand;
               this.OnExecutingCommandMultipagePs(new LantavoExecutingCommandMultipagePsEventArgs(command, saveReply.PageFilePath, saveReply.PageIndex));
            }
            else if (replyCommand is LantavoIpcReplyGraphicsData)
            {
               var saveReply = (LantavoIpcReplyGraphicsData)replyCommand;
               this.OnExecutingCommandGraphicsData(new LantavoExecutingCommandGraphicsDataEventArgs(command, saveReply.Data, saveReply.EndOfData));
            }
            else if (replyCommand is LantavoIpcReplyGraphicsDataInit)
            {
               var saveReply = (LantavoIpcReplyGraphicsDataInit)replyCommand;
               this.OnExecutingCommandGraphicsDataInit(new LantavoExecutingCommandGraphicsDataInitEventArgs(command, saveReply.DataFormat));
            }
            else if (replyCommand is LantavoIpcReplyCostTrackingData)
            {
               var saveReply = (LantavoIpcReplyCostTrackingData)replyCommand;
               this.OnExecutingCommandCostTracking(new LantavoExecutingCommandCostTrackingEventArgs(command, saveReply.CostTrackingData, saveReply.PrintObjectId));
            }
            else if (replyCommand is LantavoIpcReplyScannerStatus)
            {
               // For scanner commands, the status reply is the terminal reply. It finishes the
               // command and frees the core.
               var saveReply = (LantavoIpcReplyScannerStatus)replyCommand;
               this.OnScannerStatusReceived(new LantavoScannerStatusEventArgs(saveReply.ScannerStatus));
               this.OnExecutingCommandFinished(new LantavoExecutingCommandEventArgs(command, null));
               this.UnregisterGffCommand(command);
               this.ResetCoreForNextCommand(command);
            }
            else if (replyCommand is LantavoIpcReplyHistogramFinished)
            {
               var saveReply = (LantavoIpcReplyHistogramFinished)replyCommand;
               command.CommandParameter.LogFile = saveReply.LogFile;
               this.OnExecutingCommandFinished(new LantavoExecutingCommandEventArgs(command, saveReply.Histogram()));
               LantavoTracer.TraceInfo("Finished GFF call to engine {0} of type {1} taking {2}", this.Id, command.CommandType, command.ExecutionTime);

               this.UnregisterGffCommand(command);
               this.ResetCoreForNextCommand(command);
            }
            else if (replyCommand is LantavoIpcReplyCommandFinished)
            {
               var saveReply = (LantavoIpcReplyCommandFinished)replyCommand;
               if (command != null)
               {
                  command.CommandParameter.LogFile = saveReply.LogFile;
                  LantavoTracer.TraceInfo("Finished GFF call to engine {0} of type {1} taking {2}", this.Id, command.CommandType, command.ExecutionTime);
               }

               this._processhandlerlock.EnterWriteLock();
               try
               {
                  if (saveReply.Success)
                  {
                     // The first successful finish reply after connecting answers the init request
                     // sent in HandleClientConnect. At that point no command is current, so it
                     // sets Initialized and raises CoreInitialized instead of
                     // ExecutingCommandFinished.
                     if (this.Initialized)
                     {
                        this.OnExecutingCommandFinished(new LantavoExecutingCommandEventArgs(command, null));
                     }
                     else
                     {
                        this.Initialized = true;
                        this.OnCoreInitialized(new EventArgs());
                     }
                  }
                  else
                  {
                     if (this.Initialized)
                     {
                        this.OnExecutingCommandError(new LantavoExecutingCommandEventArgs(command, new LantavoGffCallFailedException()));
                     }
                     else
                     {
                        // A failed reply before initialization means the engine could not start.
                        // It raises CoreFailed rather than a command error, because no caller
                        // command exists yet.
                        this.OnCoreFailed(new EventArgs());
                     }
                  }

                  this.UnregisterGffCommand(command);
                  this.ResetCoreForNextCommand(command);
               }
               finally
               {
                  this._processhandlerlock.ExitWriteLock();
               }
            }
            else if (replyCommand is LantavoIpcReplyError)
            {
               this._processhandlerlock.EnterWriteLock();
               try
               {
                  var saveReply = (LantavoIpcReplyError)replyCommand;
                  this.OnExecutingCommandError(new LantavoExecutingCommandEventArgs(command, saveReply.Error));
                  this.UnregisterGffCommand(command);
                  this.ResetCoreForNextCommand(command);
               }
               finally
               {
                  this._processhandlerlock.ExitWriteLock();
               }
            }
            else if (replyCommand is LantavoIpcReplyPageDetail)
            {
               var saveReply = (LantavoIpcReplyPageDetail)replyCommand;
               this.OnSizeDetectPageFinished(new LantavoPageDetailDetectEventArgs(saveReply.PageDetail, saveReply.IndexWithinPageDetails, command.CommandParameter.Tag));
            }
            else if (replyCommand is LantavoIpcReplySizeDetect)
            {
               var saveReply = (LantavoIpcReplySizeDetect)replyCommand;
               command.CommandParameter.LogFile = saveReply.LogFile;
               var eventArgs = new LantavoFileDetailDetectEventArgs(saveReply.FileDetail, command.CommandParameter.Tag, command.CommandParameter.LogFile);

               // Incomplete size results only raise SizeDetectInit and leave the command current.
               // A later reply with Complete set finishes it.
               if (saveReply.Complete)
               {
                  this._processhandlerlock.EnterWriteLock();
                  try
                  {
                     LantavoTracer.TraceInfo("Finished GFF call to engine {0} of type {1} taking {2}", this.Id, command.CommandType, command.ExecutionTime);
                     this.OnSizeDetectFinished(eventArgs);
                     this.OnExecutingCommandFinished(new LantavoExecutingCommandEventArgs(command, null));
                     this.UnregisterGffCommand(command);
                     this.ResetCoreForNextCommand(command);
                  }
                  finally
                  {
                     this._processhandlerlock.ExitWriteLock();
                  }
               }
               else
               {
                  this.OnSizeDetectInit(eventArgs);
               }
            }
         }
         catch (Exception ex)
         {
            // Exceptions from reply handling and from subscribers are traced and swallowed, so one
            // failing handler does not break the pipe's receive path. The inner finally blocks
            // have already released the lock by this point.
            LantavoTracer.TraceException(ex);
         }
      }

      /// <summary>
      /// Resets the core for next command.
      /// </summary>
      /// <param name="finishedCommand">The command that has ended.</param>
      [LantavoTraceEntryExit]
      private void ResetCoreForNextCommand(LantavoGffCommand finishedCommand)
      {
         // A finished-event subscriber may already have handed this core its next command; that
         // command and its Guid stay.
         if (this.CurrentCommand != finishedCommand)
         {
            return;
         }

         // The Guid and the command are cleared together, so later stray replies find no current
         // command.
         this._currentCommandGuid = Guid.Empty;
         this.CurrentCommand = null;
      }

      /// <summary>
      /// Handles the client connect.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void HandleClientConnect(object sender, EventArgs e)
      {
         try
         {
            Guid commandGuid = Guid.NewGuid();
            // The init request gets its own Guid, so its finish reply passes the Guid check in
            // HandleClientResponse.
            this._currentCommandGuid = commandGuid;
            string graphicsEngineCapturePath = Path.GetDirectoryName(LantavoGraphicsEngineFactoryFactory.ClientProcessPath());
            // If the client path has no directory part, the application base directory is used for
            // captures instead.
            if (string.IsNullOrEmpty(graphicsEngineCapturePath))
            {
               graphicsEngineCapturePath = AppDomain.CurrentDomain.BaseDirectory;
            }

            this._ipcServer.SendCommand(new LantavoIpcCommandInit(this.Id, graphicsEngineCapturePath, this._graphicsEngineDataPath, this._graphicsEngineDebugPath, this._verbose, commandGuid));
         }
         catch (Exception ex)
         {
            LantavoTracer.TraceException(ex);
         }
      }

      /// <summary>
      /// Handles the client disconnect.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="LantavoIpcErrorEventArgs" /> instance containing the event data.</param>
      private void HandleClientDisconnect(object sender, LantavoIpcErrorEventArgs e)
      {
         try
         {
            if (e == null)
            {
               LantavoTracer.TraceWarning("An IPC client has disconnected, but the EventArgs object is null.");
            }
            else
            {
               if (e.Error != null)
               {
                  if (!string.IsNullOrEmpty(e.Error.Message))
                  {
                     LantavoTracer.TraceWarning("An IPC client has disconnected. The details are: '{0}'.", e.Error.MessageAndType());
                  }
                  else
                  {
                     LantavoTracer.TraceWarning("An IPC client has disconnected. An Error object was returned, but it has no message.");
                  }
               }
               else
               {
                  LantavoTracer.TraceWarning("An IPC client has disconnected, but no error object was returned.");
               }
            }

            // A disconnect fails the running command first, then the core. CurrentCommand is not
            // reset here.
            if (this.CurrentCommand != null)
            {
               this.OnExecutingCommandError(new LantavoExecutingCommandEventArgs(this.CurrentCommand, new LantavoGffCallFailedException()));
            }

            // CoreFailed is raised on every disconnect, whether or not a command was running.
            this.OnCoreFailed(new EventArgs());
         }
         catch (Exception ex)
         {
            LantavoTracer.TraceException(ex);
         }
      }

      /// <summary>
      /// Unregisters the GFF command.
      /// </summary>
      /// <param name="gffCommand">The GFF command.</param>
      [LantavoTraceEntryExit]
      private void UnregisterGffCommand(LantavoGffCommand gffCommand)
      {
         if (gffCommand == null)
         {
            return;
         }

         if (gffCommand.CommandParameter.ProgressEventHandler != null)
         {
            this.ExecutingCommandProgress -= gffCommand.CommandParameter.ProgressEventHandler;
         }

         // These types subscribe nothing beyond the progress handler, which has already been
         // removed above, so there is nothing more to clear.
         switch (gffCommand.CommandType)
         {
            case LantavoGffCommandType.PreviewTiles:
            case LantavoGffCommandType.CreateHistogram:
            case LantavoGffCommandType.GffCall:
            case LantavoGffCommandType.GffCallMultipagePs:
            case LantavoGffCommandType.Scanner:
               return;

            case LantavoGffCommandType.FileProperties:
               var fileDetailCommand = gffCommand.CommandParameter as LantavoGffCommandParameterSizeDetect;
               if (fileDetailCommand != null)
               {
                  this.ClearGetFileDetails(fileDetailCommand);
               }
               else
               {
                  LantavoTracer.TraceError("Size detection events could not be unregistered!");
               }

               break;

            case LantavoGffCommandType.Preview:
               var previewCommand = gffCommand.CommandParameter as LantavoGffCommandParameterPreview;
               if (previewCommand != null)
               {
                  this.ClearCreatePreview(previewCommand);
               }
               else
               {
                  LantavoTracer.TraceError("Preview generation events could not be unregistered!");
               }

               break;

            case LantavoGffCommandType.Scan:
               var scanCommand = gffCommand.CommandParameter as LantavoGffCommandParameterScan;
               if (scanCommand != null)
               {
                  this.ClearGraphicsEngineCallScan(scanCommand);
               }
               else
               {
                  LantavoTracer.TraceError("Scan data events could not be unregistered!");
               }

               break;

            case LantavoGffCommandType.Print:
               var printCommand = gffCommand.CommandParameter as LantavoGffCommandParameterPrint;
               if (printCommand != null)
               {
                  this.ClearPrint(printCommand);
               }
               else
               {
                  LantavoTracer.TraceError("Printing events could not be unregistered!");
               }
               break;
            default:
               LantavoTracer.TraceWarning("LantavoGraphicsCoreIpc {0} - ExecuteCommand : No Valid Type !", this.Id);
               break;
         }
      }

      /// <summary>
      /// Waits asynchronous the specified milliseconds.
      /// </summary>
      /// <param name="millisecondsTimeout">The milliseconds.</param>
      private static void Wait(int millisecondsTimeout)
      {
         var pause = new AutoResetEvent(false);

         /* Start a task to wait on our event. */
         Task.Factory.StartNew(
             () =>
             {
                /* This is our pause */
                pause.WaitOne(millisecondsTimeout, true);
             });
      }

      /// <summary>
      /// Executes the print.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecutePrint(LantavoGffCommandParameterPrint command)
      {
         // Each command gets a fresh Guid, which replies and interrupts use to identify it.
         this._currentCommandGuid = Guid.NewGuid();
         if (command.CostTrackingEventHandler != null)
         {
            this.ExecutingCommandCostTracking += command.CostTrackingEventHandler;
         }

         this._ipcServer.SendCommand(new LantavoIpcCommandGffCallPrint(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Clears the print.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ClearPrint(LantavoGffCommandParameterPrint command)
      {
         if (command.CostTrackingEventHandler != null)
         {
            this.ExecutingCommandCostTracking -= command.CostTrackingEventHandler;
         }
      }

      /// <summary>
      /// Executes the scanner command.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteScannerCommand(LantavoGffCommandParameterScanner command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         this._ipcServer.SendCommand(new LantavoIpcCommandScanner(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Executes the graphics engine call.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteGraphicsEngineCall(LantavoGffCommandParameterEngineCall command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         this._ipcServer.SendCommand(new LantavoIpcCommandGffCall(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Executes the graphics engine call multipage ps.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteGraphicsEngineCallMultipagePs(LantavoGffCommandParameterEngineCall command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         this._ipcServer.SendCommand(new LantavoIpcCommandGffCallMultipagePs(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Executes the graphics engine call scan.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteGraphicsEngineCallScan(LantavoGffCommandParameterScan command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         if (command.DataInitEventHandler != null)
         {
            this.ExecutingCommandGraphicsDataInit += command.DataInitEventHandler;
         }

         if (command.DataReceivedEventHandler != null)
         {
            this.ExecutingCommandGraphicsData += command.DataReceivedEventHandler;
         }

         this._ipcServer.SendCommand(new LantavoIpcCommandScan(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Clears the graphics engine call scan.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ClearGraphicsEngineCallScan(LantavoGffCommandParameterScan command)
      {
         if (command.DataInitEventHandler != null)
         {
            this.ExecutingCommandGraphicsDataInit -= command.DataInitEventHandler;
         }

         if (command.DataReceivedEventHandler != null)
         {
            this.ExecutingCommandGraphicsData -= command.DataReceivedEventHandler;
         }
      }

      /// <summary>
      /// Executes the create preview.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteCreatePreview(LantavoGffCommandParameterPreview command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         // Data handlers are attached only when a width is set. ClearCreatePreview checks the same
         // condition, so removal always matches attachment.
         if (command.GraphicsDataWidth > 0)
         {
            if (command.DataReceivedEventHandler != null)
            {
               this.ExecutingCommandGraphicsData += command.DataReceivedEventHandler;
            }

            if (command.DataInitEventHandler != null)
            {
               this.ExecutingCommandGraphicsDataInit += command.DataInitEventHandler;
            }
         }

         this._ipcServer.SendCommand(new LantavoIpcCommandPreview(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Clears the create preview.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ClearCreatePreview(LantavoGffCommandParameterPreview command)
      {
         if (command.GraphicsDataWidth > 0)
         {
            if (command.DataReceivedEventHandler != null)
            {
               this.ExecutingCommandGraphicsData -= command.DataReceivedEventHandler;
            }

            if (command.DataInitEventHandler != null)
            {
               this.ExecutingCommandGraphicsDataInit -= command.DataInitEventHandler;
            }
         }
      }

      /// <summary>
      /// Executes the create preview tile.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteCreatePreviewTile(LantavoGffCommandParameterPreviewTiles command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         this._ipcServer.SendCommand(new LantavoIpcCommandPreviewTile(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Executes the create histogram.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteCreateHistogram(LantavoGffCommandParameterHistogram command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         this._ipcServer.SendCommand(new LantavoIpcCommandHistogram(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Executes the get file details.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ExecuteGetFileDetails(LantavoGffCommandParameterSizeDetect command)
      {
         this._currentCommandGuid = Guid.NewGuid();
         if (command.SizeDetectInitEventHandler != null)
         {
            this.SizeDetectInit += command.SizeDetectInitEventHandler;
         }

         if (command.SizeDetectFinishedEventHandler != null)
         {
            this.SizeDetectFinished += command.SizeDetectFinishedEventHandler;
         }

         if (command.SizeDetectPageFinishedEventHandler != null)
         {
            this.SizeDetectPageFinished += command.SizeDetectPageFinishedEventHandler;
         }

         this._ipcServer.SendCommand(new LantavoIpcCommandSizeDetect(command, this._currentCommandGuid));
      }

      /// <summary>
      /// Clears the get file details.
      /// </summary>
      /// <param name="command">The command.</param>
      private void ClearGetFileDetails(LantavoGffCommandParameterSizeDetect command)
      {
         if (command.SizeDetectInitEventHandler != null)
         {
            this.SizeDetectInit -= command.SizeDetectInitEventHandler;
         }

         if (command.SizeDetectFinishedEventHandler != null)
         {
            this.SizeDetectFinished -= command.SizeDetectFinishedEventHandler;
         }

         if (command.SizeDetectPageFinishedEventHandler != null)
         {
            this.SizeDetectPageFinished -= command.SizeDetectPageFinishedEventHandler;
         }
      }

      /// <summary>
      /// Releases unmanaged and - optionally - managed resources.
      /// </summary>
      /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
      private void Dispose(bool disposing)
      {
         if (!this._disposed)
         {
            if (disposing)
            {
               // Dispose releases the lock and the pipe server only once, guarded by _disposed.
               if (this._processhandlerlock != null)
               {
                  this._processhandlerlock.Dispose();
               }

               if (this._ipcServer != null)
               {
                  this._ipcServer.Dispose();
               }
            }

            this._disposed = true;
         }
      }
   }
}
