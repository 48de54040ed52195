namespace De.Lantavo.GraphicsEngine
{
    using System;
    using System.Timers;
    using System.Linq;
    using De.Lantavo.Common;
    using System.Threading;
    using Timer = System.Timers.Timer;

    /// <summary>
    /// Manages the execution of all graphics engine core commands,
    /// will create a core manager for talking to the graphics engine 
    /// core(s), wich actually do the bachground work, and a
    /// priority-<see cref="LantavoGffCommand"/>-queue wich defines
    /// the sequence in wich commands will be processed, and
    /// the <see cref="ProcessNextCommand"/>-method wich manages
    /// the background worker and actual processing.
    /// </summary>
    public class GalnoVan : IGalnoVan, IDisposable
    {
        #region private fields

        /// <summary>
        /// Holds a collection of gff commands.
        /// </summary>
        /// <remarks>
        /// Is a <see cref="LantavoPrioritizedCollection{T,P}"/> for
        /// <see cref="LantavoGffCommand"/> sorted by a <see cref="LantavoGffCommand"/>.
        /// </remarks>
        private LantavoPrioritizedCollection<LantavoGffCommand, LantavoGffCommand> _priorityQueue;

        /// <summary>
        /// Holds the graphics core to use, commands execution 
        /// is executed by this instance.
        /// </summary>
        private LantavoGraphicsCoreManager _graphicsCoreManager;

        /// <summary>
        /// Holds the reader/writer lock for _priorityQueue.
        /// </summary>
        private ReaderWriterLockSlim _priorityQueueLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Holds whether this instance has been disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Holds whether this class has been initialized.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Holds the timer used to trigger processing the next command.
        /// </summary>
        private readonly Timer _processNextCommandTimer;

        /// <summary>
        /// Holds the lock for the <see cref="_processNextCommandTimer"/>.
        /// </summary>
        private readonly object _processNextCommandTimerLock = new object();

        /// <summary>
        /// Holds the app domain and pipe name prefix for GFF communication.
        /// </summary>
        private string _gffPipeAndAppDomainNamePrefix;

        #endregion // private fields

        #region construction and disposal

        /// <summary>
        /// Creates a new instance of the <see cref="GalnoVan"/> class.
        /// </summary>
        public GalnoVan(string gffPipeAndAppDomainNamePrefix)
        {
            // The prefix is stored before the core manager is created because
            // CreateGraphicsCoreManager reads it from this field.
            _gffPipeAndAppDomainNamePrefix = gffPipeAndAppDomainNamePrefix;

            // The core manager exists from construction so its events are wired early; Initialize
            // only recreates it if Stop has released it.
            CreateGraphicsCoreManager();

            // 200 ms is the retry delay: when no core is free, the queue is retried after this
            // delay or after the next core event restarts the timer.
            _processNextCommandTimer = new Timer(200.0);
            // AutoReset is false so each restart fires once; a new tick is only scheduled by
            // RestartProcessNextCommandTimer.
            _processNextCommandTimer.AutoReset = false;
            _processNextCommandTimer.Elapsed += ProcessNextCommandTimer_Elapsed;
        }

        #endregion // construction and disposal

        #region public events

        public event EventHandler<LantavoScannerStatusEventArgs> ScannerStatusReceived;
        /// <summary>
        /// Scanner status is passed through unchanged and does not restart the timer, unlike the
        /// command events.
        /// </summary>
        private void OnScannerStatusReceived(LantavoScannerStatusEventArgs e)
        {
            LantavoNewToolsPortable.Raise(ScannerStatusReceived, this, e);
        }

        /// <summary>
        /// Occurs after a command is processed successful.
        /// </summary>
        public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandFinished;
        private void OnExecutingCommandFinished(LantavoExecutingCommandEventArgs e)
        {
            LantavoNewToolsPortable.Raise(ExecutingCommandFinished, this, e);
        }

        /// <summary>
        /// Occurs after a command processing gave an error.
        /// </summary>
        public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandError;
        private void OnExecutingCommandError(LantavoExecutingCommandEventArgs eventArgs)
        {
            LantavoNewToolsPortable.Raise(ExecutingCommandError, this, eventArgs);
        }

        /// <summary>
        /// Occurs after a command was cancelled.
        /// </summary>
        public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandCanceled;
        private void OnExecutingCommandCanceled(LantavoExecutingCommandEventArgs eventArgs)
        {
            LantavoNewToolsPortable.Raise(ExecutingCommandCanceled, this, eventArgs);
        }

        /// <summary>
        /// Occurs after ps data of a page command was received.
        /// </summary>
        public event EventHandler<LantavoExecutingCommandMultipagePsEventArgs> ExecutingCommandMultipagePs;
        private void OnExecutingCommandMultipagePs(LantavoExecutingCommandMultipagePsEventArgs e)
        {
            LantavoNewToolsPortable.Raise(ExecutingCommandMultipagePs, this, e);
        }

        #endregion // public events

        #region event handlers

        /// <summary>
        /// Handles the <see cref="Elapsed"/>-event of the <see cref="_processNextCommandTimer"/>.
        /// </summary>
        private void ProcessNextCommandTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // This runs on a thread-pool thread; exceptions thrown here after Stop or Dispose are
            // not caught by this class.
            ProcessNextCommand();
        }

        /// <summary>
        /// Handles the <see cref="ExecutingCommandFinished"/>-event of the <see cref="_graphicsCoreManager"/>.
        /// </summary>
        [LantavoTraceEntryExit]
        private void OnGraphicsCoreManagerExecutingCommandFinished(object sender, LantavoExecutingCommandEventArgs e)
        {
            // The args are copied into a new instance so the sender seen by callers is this
            // manager rather than the core manager.
            OnExecutingCommandFinished(new LantavoExecutingCommandEventArgs(e.Command, e.Result));

            // A finished command frees a core, so the queue is retried.
            RestartProcessNextCommandTimer();
        }

        /// <summary>
        /// Handles the <see cref="ExecutingCommandError"/>-event of the <see cref="_graphicsCoreManager"/>.
        /// </summary>
        [LantavoTraceEntryExit]
        private void OnGraphicsCoreManagerExecutingCommandError(object sender, LantavoExecutingCommandEventArgs e)
        {
            OnExecutingCommandError(new LantavoExecutingCommandEventArgs(e.Command, e.Result));

            // A failed command also frees a core, so the queue is retried as it is after success.
            RestartProcessNextCommandTimer();
        }

        /// <summary>
        /// Handles the <see cref="CoreInitialized"/>-event of the <see cref="_graphicsCoreManager"/>.
        /// </summary>
        [LantavoTraceEntryExit]
        private void OnGraphicsCoreInitialized(object sender, EventArgs e)
        {
            // A newly initialized core may be free, so commands queued before it was ready get a
            // chance to start.
            RestartProcessNextCommandTimer();
        }

        /// <summary>
        /// Handles the <see cref="ExecutingCommandMultipagePs"/>-event of the <see cref="_graphicsCoreManager"/>.
        /// </summary>
        [LantavoTraceEntryExit]
        private void OnGraphicsCoreManagerExecutingCommandMultipagePs(object sender, LantavoExecutingCommandMultipagePsEventArgs e)
        {
            var eventArgs = new LantavoExecutingCommandMultipagePsEventArgs(e.Command, e.PageFilePath, e.PageIndex);
            OnExecutingCommandMultipagePs(eventArgs);
            // The core reads DoInterrupt on its own args, so a handler's request is handed back.
            e.DoInterrupt = eventArgs.DoInterrupt;

            // Page output also restarts the timer, so while pages keep arriving the retry is
            // pushed back by another 200 ms each time.
            RestartProcessNextCommandTimer();
        }

        private void GraphicsCoreManager_ScannerStatusReceived(object sender, LantavoScannerStatusEventArgs e)
        {
            OnScannerStatusReceived(e);
        }

        /// <summary>
        /// Restarts the timer <see cref="_processNextCommandTimer"/>,
        /// syncronized to assure resetting the timer is an atomic operation.
        /// </summary>
        [LantavoTraceEntryExit]
        private void RestartProcessNextCommandTimer()
        {
            // Stop and Start under one lock keep concurrent restarts from interleaving, so exactly
            // one pending 200 ms interval remains afterwards.
            lock (_processNextCommandTimerLock)
            {
                _processNextCommandTimer.Stop();
                _processNextCommandTimer.Start();
            }
        }

        #endregion // event handlers

        #region private methods

        private void CreateGraphicsCoreManager()
        {
            _graphicsCoreManager = new LantavoGraphicsCoreManager(_gffPipeAndAppDomainNamePrefix);
            _graphicsCoreManager.CoreInitialized += OnGraphicsCoreInitialized;
            _graphicsCoreManager.ExecutingCommandFinished += OnGraphicsCoreManagerExecutingCommandFinished;
            _graphicsCoreManager.ExecutingCommandError += OnGraphicsCoreManagerExecutingCommandError;
            _graphicsCoreManager.ExecutingCommandMultipagePs += OnGraphicsCoreManagerExecutingCommandMultipagePs;
            _graphicsCoreManager.ScannerStatusReceived += GraphicsCoreManager_ScannerStatusReceived;
        }

        /// <summary>
        /// Handlers are detached before Dispose so the core manager cannot call back into this
        /// instance while or after it is disposed.
        /// </summary>
        private void StopGraphicsCoreManager()
        {
            if (_graphicsCoreManager != null)
            {
                _graphicsCoreManager.ExecutingCommandFinished -= OnGraphicsCoreManagerExecutingCommandFinished;
                _graphicsCoreManager.ExecutingCommandError -= OnGraphicsCoreManagerExecutingCommandError;
                _graphicsCoreManager.ExecutingCommandMultipagePs -= OnGraphicsCoreManagerExecutingCommandMultipagePs;
                _graphicsCoreManager.CoreInitialized -= OnGraphicsCoreInitialized;
                _graphicsCoreManager.ScannerStatusReceived -= GraphicsCoreManager_ScannerStatusReceived;

                _graphicsCoreManager.Dispose();
                // Setting the field to null lets a later Initialize build a new core manager.
                _graphicsCoreManager = null;
            }
        }

        #endregion // private methods

        #region public methods

        /// <summary>
        /// Creates a specified number of graphics core/engine instances.
        /// </summary>
        /// <param name="numberOfGraphicsCores">
        /// The number of graphics cores to create.
        /// </param>
        [LantavoTraceEntryExit]
        public void Initialize(int numberOfGraphicsCores, bool killIdleGraphicsEngines,
            string graphicsEngineDataPath, string graphicsEngineDebugPath, bool verbose)
        {
            // The trace is written before validation, so it appears even when the call then
            // throws.
            LantavoTracer.TraceInfo("Creating {0} GFF Cores...", numberOfGraphicsCores);

            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (_initialized)
            {
                throw new InvalidOperationException(LantavoCommonResource.SingletonAlreadyInitialized.ExceptionFormat(GetType().FullName));
            }

            if (numberOfGraphicsCores < 1)
            {
                throw new ArgumentException("The number of graphics cores to create must not be zero or less.", "numberOfGraphicsCores");
            }

            // The core manager is only null here after Stop, which also clears the initialized
            // flag.
            if (_graphicsCoreManager == null)
            {
                CreateGraphicsCoreManager();
            }

            try
            {
                _graphicsCoreManager.Initialize(numberOfGraphicsCores, killIdleGraphicsEngines,
                    graphicsEngineDataPath, graphicsEngineDebugPath, verbose);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // Only a missing file is wrapped; any other exception from the core manager
                // propagates unchanged and leaves the instance uninitialized.
                throw new InvalidOperationException("Graphics core failed to initialize", ex);
            }
            // Each command is its own priority key, so ordering comes from how LantavoGffCommand
            // compares. A queue that Stop left is kept for the new cores.
            if (_priorityQueue == null)
            {
                _priorityQueue = new LantavoPrioritizedCollection<LantavoGffCommand, LantavoGffCommand>(x => x);
            }

            _initialized = true;

            LantavoTracer.TraceInfo("Creating {0} GFF Cores -> success.", numberOfGraphicsCores);
        }

        /// <summary>
        /// Creates a new <see cref="LantavoGffCommand"/> from the
        /// supplied parameter, reprioritizes it and processes
        /// the queue.
        /// </summary>
        /// <param name="parameter">
        /// The <see cref="LantavoGffCommandParameter"/> from wich
        /// a <see cref="LantavoGffCommand"/> will be created.
        /// </param>
        /// <param name="referenceId">
        /// Additional information that can be set by the client.
        /// </param>
        [LantavoTraceEntryExit]
        public void AddCommandFromParameter(LantavoGffCommandParameter parameter, long referenceId)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (!_initialized)
            {
                throw new InvalidOperationException(LantavoCommonResource.SingletonNotInitialized.ExceptionFormat(GetType().FullName));
            }

            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            // create a LantavoGffCommand from the supplied parameter
            LantavoGffCommand command = new LantavoGffCommand(parameter, referenceId);

            // synchronizes the data-writing access to the priority queue
            this._priorityQueueLock.EnterWriteLock();

            try
            {
                // store the command to the internal priority queue
                _priorityQueue.Include(command, true);

                // NotifyReady scanner commands are enqueued often, so they are kept out of the
                // trace.
                if (!command.IsScannerCommand(LantavoScannerCommand.NotifyReady))
                {
                    LantavoTracer.TraceInfo("Enqueued graphics engine command {0} of type {1}", command.ReferenceId, command.CommandType);
                }
            }
            finally
            {
                this._priorityQueueLock.ExitWriteLock();
            }

            // Processing is deferred to the timer instead of run inline, so this call returns
            // without waiting for a core.
            RestartProcessNextCommandTimer();
        }

        /// <summary>
        /// Creates a new <see cref="LantavoGffCommand"/> from the
        /// supplied parameter, reprioritizes it and processes
        /// the queue.
        /// </summary>
        /// <param name="parameter">
        /// The <see cref="LantavoGffCommandParameter"/> from wich
        /// a <see cref="LantavoGffCommand"/> will be created.
        /// </param>
        /// <remarks>
        /// This overload will call <see cref="AddCommandFromParameter"/> 
        /// with an argument <see cref="LantavoGffCommand.referenceId"/> of 
        /// zero (<c>0</c>).
        /// </remarks>
        [LantavoTraceEntryExit]
        public void AddCommandFromParameter(LantavoGffCommandParameter parameter)
        {
            // A reference id of 0 means no client reference; ClearAllCommands(0) removes every
            // command added through this overload.
            this.AddCommandFromParameter(parameter, 0);
        }

        /// <summary>
        /// Clears all commands from the queue.
        /// </summary>
        [LantavoTraceEntryExit]
        public int ClearAllCommands()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (!_initialized)
            {
                throw new InvalidOperationException(LantavoCommonResource.SingletonNotInitialized.ExceptionFormat(GetType().FullName));
            }

            // Commands already handed to a core are not in the queue and are not counted or
            // cancelled here.
            int removedCount = 0;

            this._priorityQueueLock.EnterWriteLock();

            try
            {
                removedCount = _priorityQueue.Count;
                // Unlike the predicate overload, this raises no ExecutingCommandCanceled events
                // for the removed commands.
                _priorityQueue.Clear();
            }
            finally
            {
                this._priorityQueueLock.ExitWriteLock();
            }

            return removedCount;
        }

        /// <summary>
        /// Clears all commands from the queue that have the 
        /// specified reference id.
        /// </summary>
        [LantavoTraceEntryExit]
        public int ClearAllCommands(long referenceId)
        {
            return ClearAllCommands(x => x.ReferenceId == referenceId);
        }

        [LantavoTraceEntryExit]
        public int ClearAllCommands(Func<LantavoGffCommand, bool> predicate)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (!_initialized)
            {
                throw new InvalidOperationException(LantavoCommonResource.SingletonNotInitialized.ExceptionFormat(GetType().FullName));
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            int removedCount = 0;

            this._priorityQueueLock.EnterWriteLock();

            try
            {
                // ToList takes a snapshot so removing items does not invalidate the enumeration.
                foreach (var item in _priorityQueue.Where(predicate).ToList())
                {
                    _priorityQueue.Remove(item);
                    // Cancel events are raised while the write lock is held; a handler that
                    // re-enters this queue on another thread blocks until it is released.
                    OnExecutingCommandCanceled(new LantavoExecutingCommandEventArgs(item));
                    removedCount++;
                }
            }
            finally
            {
                this._priorityQueueLock.ExitWriteLock();
            }

            return removedCount;
        }

        /// <summary>
        /// Takes the next <see cref="LantavoPrintCommand"/> from the
        /// queue if not empty and processes it.
        /// </summary>
        /// <remarks>
        /// Will do nothing if no free Gff core could be found or the queue is empty.
        /// </remarks>
        [LantavoTraceEntryExit]
        public void ProcessNextCommand()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (!_initialized)
            {
                throw new InvalidOperationException(LantavoCommonResource.SingletonNotInitialized.ExceptionFormat(GetType().FullName));
            }

            // will execute commands until the queue is empty 
            // or a print command couldn't be executed
            bool noErrorOccured = true;

            // The upgradeable read lock admits one processing caller at a time while still letting
            // readers in until a command is removed.
            this._priorityQueueLock.EnterUpgradeableReadLock();

            try
            {
                // The loop ends when the queue is empty or a start fails, because a failed start
                // means no core is free and retrying at once would spin.
                while (_priorityQueue.Any() && noErrorOccured)
                {
                    // The write lock is taken per command and released each pass so other writers
                    // can get in between commands.
                    this._priorityQueueLock.EnterWriteLock();

                    try
                    {
                        LantavoGffCommand command;

                        if(_priorityQueue.TryRemoveFirst(out command))
                        {
                            if (command == null)
                            {
                                LantavoTracer.TraceError("Got NULL from gff command queue");
                                // continue still runs the finally block, so the write lock is
                                // released before the next pass.
                                continue;
                            }

                            // try starting the command
                            if (!_graphicsCoreManager.StartGffCommand(command))
                            {
                                // The command is put back so it runs on the next retry; its
                                // priority keeps its place at the head.
                                _priorityQueue.Include(command, false);
                                noErrorOccured = false;

                                // A NotifyReady scanner command that cannot start is left quietly
                                // in the queue without a warning.
                                if (command.IsScannerCommand(LantavoScannerCommand.NotifyReady))
                                {
                                    break;
                                }

                                LantavoTracer.TraceWarning("Could not successfully start a {0} command (Ref: {1}).",
                                    command.CommandType, command.ReferenceId);
                            }
                            else
                            {
                                if (command.IsScannerCommand(LantavoScannerCommand.NotifyReady))
                                {
                                    // Successful NotifyReady starts are not traced, matching how
                                    // they are enqueued.
                                    continue;
                                }

                                LantavoTracer.TraceInfo("Started GffCommand '{0}' ObjId={3} JobId={2} Rank={1}",
                                    command.CommandParameter.CommandType, command.CommandParameter.JobRank,
                                    command.CommandParameter.Tag.ReflectionGetValueObject("_printObject.JobId"),
                                    command.CommandParameter.Tag.ReflectionGetValueObject("_printObject.Id"));
                            }
                        }
                        else
                        {
                            LantavoTracer.TraceWarning(LantavoCommonResource.MethodMemberNull, "command");
                        }
                    }
                    finally
                    {
                        this._priorityQueueLock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                this._priorityQueueLock.ExitUpgradeableReadLock();
            }
        }

        public void Stop()
        {
            // The flag is cleared first so calls arriving during shutdown fail the initialized
            // check instead of reaching a disposed core manager.
            _initialized = false;

            // The queue and timer are kept, so after Initialize is called again, queued commands
            // are not run until the timer restarts. The queue lock lets a running
            // ProcessNextCommand finish before the core manager is disposed.
            this._priorityQueueLock.EnterWriteLock();
            try
            {
                StopGraphicsCoreManager();
            }
            finally
            {
                this._priorityQueueLock.ExitWriteLock();
            }
        }

        public void RequestCoreForScanner()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (!_initialized)
            {
                throw new InvalidOperationException(LantavoCommonResource.SingletonNotInitialized.ExceptionFormat(GetType().FullName));
            }

            _graphicsCoreManager.RequestCoreForScanner();
        }

        #endregion // public methods

        #region IDisposable Member
        /// <summary>
        /// Handles the actual disposing of this instance.
        /// </summary>
        /// <param name="disposing">
        /// If <c>true</c> actual disposing is done, otherwise not.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose is a no-op.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (this._graphicsCoreManager != null)
                    {
                        this._graphicsCoreManager.Dispose();
                    }

                    if (_processNextCommandTimer != null)
                    {
                        // The handler is detached before disposing so a pending tick does not call
                        // ProcessNextCommand on a disposed instance.
                        _processNextCommandTimer.Elapsed -= ProcessNextCommandTimer_Elapsed;
                        _processNextCommandTimer.Dispose();
                    }

                    if (_priorityQueueLock != null)
                    {
                        _priorityQueueLock.Dispose();
                    }
                }

                _disposed = true;
            }
        }

        [LantavoTraceEntryExit]
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion // IDisposable Member
    }
}
