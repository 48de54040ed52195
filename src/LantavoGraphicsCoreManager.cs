namespace De.Lantavo.GraphicsEngine
{
   using Common;
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;
   using System.IO;
   using System.Linq;
   using System.Threading.Tasks;

   /// <summary>
   /// Holds the pool of graphics cores, starts commands on free ones and replaces failed ones.
   /// </summary>
   internal class LantavoGraphicsCoreManager : IDisposable
   {
      /// <summary>
      /// The cores, guarded by <see cref="_coresLock"/>.
      /// </summary>
      private readonly List<ILantavoGraphicsCoreInstance> _cores = new List<ILantavoGraphicsCoreInstance>();

      /// <summary>
      /// The lock for the cores.
      /// </summary>
      private readonly object _coresLock = new object();

      /// <summary>
      /// The GFF pipe and application domain name prefix.
      /// </summary>
      private readonly string _gffPipeAndAppDomainNamePrefix;

      /// <summary>
      /// The number of ordinary cores.
      /// </summary>
      private int _numberOfGraphicsCores;

      /// <summary>
      /// The graphics engine data path.
      /// </summary>
      private string _graphicsEngineDataPath;

      /// <summary>
      /// The graphics engine debug path.
      /// </summary>
      private string _graphicsEngineDebugPath;

      /// <summary>
      /// Whether the engines log verbosely.
      /// </summary>
      private bool _verbose;

      /// <summary>
      /// The identifier of the core reserved for scanner commands; zero while none was requested.
      /// </summary>
      private int _scannerCoreId;

      /// <summary>
      /// Whether this instance has been disposed.
      /// </summary>
      private bool _disposed;

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoGraphicsCoreManager" /> class.
      /// </summary>
      /// <param name="gffPipeAndAppDomainNamePrefix">The GFF pipe and application domain name prefix.</param>
      public LantavoGraphicsCoreManager(string gffPipeAndAppDomainNamePrefix)
      {
         this._gffPipeAndAppDomainNamePrefix = gffPipeAndAppDomainNamePrefix;
      }

      /// <summary>
      /// Occurs when a core is ready to accept commands.
      /// </summary>
      public event EventHandler<EventArgs> CoreInitialized;

      /// <summary>
      /// Occurs after a command is processed successful.
      /// </summary>
      public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandFinished;

      /// <summary>
      /// Occurs after a command processing gave an error.
      /// </summary>
      public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandError;

      /// <summary>
      /// Occurs after ps data of a page command was received.
      /// </summary>
      public event EventHandler<LantavoExecutingCommandMultipagePsEventArgs> ExecutingCommandMultipagePs;

      /// <summary>
      /// Occurs when a core received a scanner status.
      /// </summary>
      public event EventHandler<LantavoScannerStatusEventArgs> ScannerStatusReceived;

      /// <summary>
      /// Creates the cores; they raise <see cref="CoreInitialized"/> when their engines have answered.
      /// </summary>
      /// <param name="numberOfGraphicsCores">The number of cores to create.</param>
      /// <param name="killIdleGraphicsEngines">Whether to end the running engine client processes first.</param>
      /// <param name="graphicsEngineDataPath">The graphics engine data path.</param>
      /// <param name="graphicsEngineDebugPath">The graphics engine debug path.</param>
      /// <param name="verbose">Whether the engines log verbosely.</param>
      [LantavoTraceEntryExit]
      public void Initialize(int numberOfGraphicsCores, bool killIdleGraphicsEngines, string graphicsEngineDataPath, string graphicsEngineDebugPath, bool verbose)
      {
         this._numberOfGraphicsCores = numberOfGraphicsCores;
         this._graphicsEngineDataPath = graphicsEngineDataPath;
         this._graphicsEngineDebugPath = graphicsEngineDebugPath;
         this._verbose = verbose;
         if (killIdleGraphicsEngines)
         {
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(LantavoGraphicsEngineFactoryFactory.ClientProcessPath())))
            {
               LantavoTracer.TraceInfo("Ending idle graphics engine process {0}", process.Id);
               process.Kill();
               process.Dispose();
            }
         }

         lock (this._coresLock)
         {
            for (int id = 1; id <= numberOfGraphicsCores; id++)
            {
               this.AddCore(id);
            }
         }
      }

      /// <summary>
      /// Starts a command on the first free initialized core that may take it.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <returns><c>false</c> if no such core is free.</returns>
      [LantavoTraceEntryExit]
      public bool StartGffCommand(LantavoGffCommand command)
      {
         bool isScannerCommand = command.CommandType == LantavoGffCommandType.Scanner;
         lock (this._coresLock)
         {
            ILantavoGraphicsCoreInstance core = this._cores.FirstOrDefault(
               x => x.Initialized && !x.Busy && (this._scannerCoreId == 0 || (x.Id == this._scannerCoreId) == isScannerCommand));
            if (core == null)
            {
               return false;
            }

            core.Busy = true;
            core.ExecuteCommand(command);
            return true;
         }
      }

      /// <summary>
      /// Starts one more core, reserved for scanner commands; a second call does nothing.
      /// </summary>
      [LantavoTraceEntryExit]
      public void RequestCoreForScanner()
      {
         lock (this._coresLock)
         {
            if (this._scannerCoreId == 0)
            {
               this._scannerCoreId = this._numberOfGraphicsCores + 1;
               this.AddCore(this._scannerCoreId);
            }
         }
      }

      /// <summary>
      /// Unsubscribes and disposes every core.
      /// </summary>
      [LantavoTraceEntryExit]
      public void Dispose()
      {
         lock (this._coresLock)
         {
            this._disposed = true;
            foreach (ILantavoGraphicsCoreInstance core in this._cores)
            {
               this.Unsubscribe(core);
               ((IDisposable)core).Dispose();
            }

            this._cores.Clear();
         }
      }

      /// <summary>
      /// Creates a core, subscribes to it and adds it to the pool; the caller holds the lock.
      /// </summary>
      /// <param name="id">The identifier of the core.</param>
      private void AddCore(int id)
      {
         var core = new LantavoGraphicsCoreIpc(this._gffPipeAndAppDomainNamePrefix, id, this._graphicsEngineDataPath, this._graphicsEngineDebugPath, this._verbose);
         core.CoreInitialized += this.OnCoreInitialized;
         core.CoreFailed += this.OnCoreFailed;
         core.ExecutingCommandFinished += this.OnCoreExecutingCommandFinished;
         core.ExecutingCommandError += this.OnCoreExecutingCommandError;
         core.ExecutingCommandMultipagePs += this.OnCoreExecutingCommandMultipagePs;
         core.ScannerStatusReceived += this.OnCoreScannerStatusReceived;
         this._cores.Add(core);
      }

      /// <summary>
      /// Unsubscribes from a core.
      /// </summary>
      /// <param name="core">The core.</param>
      private void Unsubscribe(ILantavoGraphicsCoreInstance core)
      {
         core.CoreInitialized -= this.OnCoreInitialized;
         core.CoreFailed -= this.OnCoreFailed;
         core.ExecutingCommandFinished -= this.OnCoreExecutingCommandFinished;
         core.ExecutingCommandError -= this.OnCoreExecutingCommandError;
         core.ExecutingCommandMultipagePs -= this.OnCoreExecutingCommandMultipagePs;
         core.ScannerStatusReceived -= this.OnCoreScannerStatusReceived;
      }

      /// <summary>
      /// Passes a core's initialization on.
      /// </summary>
      /// <param name="sender">The core.</param>
      /// <param name="e">The event data.</param>
      private void OnCoreInitialized(object sender, EventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.CoreInitialized, this, e);
      }

      /// <summary>
      /// Takes a failed core out of the pool, disposes it off the event's thread and, if it had initialized, starts a new one with its id.
      /// </summary>
      /// <param name="sender">The core.</param>
      /// <param name="e">The event data.</param>
      private void OnCoreFailed(object sender, EventArgs e)
      {
         var core = (ILantavoGraphicsCoreInstance)sender;
         lock (this._coresLock)
         {
            if (!this._cores.Remove(core))
            {
               return;
            }

            this.Unsubscribe(core);
         }

         Task.Run(
             () =>
             {
                ((IDisposable)core).Dispose();
                if (!core.Initialized)
                {
                   LantavoTracer.TraceError("Graphics core {0} failed before it was initialized", core.Id);
                   return;
                }

                LantavoTracer.TraceWarning("Graphics core {0} failed and is replaced", core.Id);
                lock (this._coresLock)
                {
                   if (!this._disposed)
                   {
                      this.AddCore(core.Id);
                   }
                }
             });
      }

      /// <summary>
      /// Frees the core of a finished command and passes the finish on.
      /// </summary>
      /// <param name="sender">The core.</param>
      /// <param name="e">The event data.</param>
      private void OnCoreExecutingCommandFinished(object sender, LantavoExecutingCommandEventArgs e)
      {
         ((ILantavoGraphicsCoreInstance)sender).Busy = false;
         LantavoNewToolsPortable.Raise(this.ExecutingCommandFinished, this, e);
      }

      /// <summary>
      /// Frees the core of a failed command and passes the error on.
      /// </summary>
      /// <param name="sender">The core.</param>
      /// <param name="e">The event data.</param>
      private void OnCoreExecutingCommandError(object sender, LantavoExecutingCommandEventArgs e)
      {
         ((ILantavoGraphicsCoreInstance)sender).Busy = false;
         LantavoNewToolsPortable.Raise(this.ExecutingCommandError, this, e);
      }

      /// <summary>
      /// Passes a PostScript page on, with the same event data.
      /// </summary>
      /// <param name="sender">The core.</param>
      /// <param name="e">The event data.</param>
      private void OnCoreExecutingCommandMultipagePs(object sender, LantavoExecutingCommandMultipagePsEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ExecutingCommandMultipagePs, this, e);
      }

      /// <summary>
      /// Passes a scanner status on.
      /// </summary>
      /// <param name="sender">The core.</param>
      /// <param name="e">The event data.</param>
      private void OnCoreScannerStatusReceived(object sender, LantavoScannerStatusEventArgs e)
      {
         LantavoNewToolsPortable.Raise(this.ScannerStatusReceived, this, e);
      }
   }
}
