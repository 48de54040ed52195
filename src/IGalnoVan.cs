using System;
using System.Diagnostics.Contracts;
using System.Linq;

namespace De.Lantavo.GraphicsEngine
{
    /// <summary>
    /// Queues commands by priority, starts them on free graphics cores and forwards the cores'
    /// results to callers.
    /// </summary>
    public interface IGalnoVan
    {
        #region Events

        /// <summary>
        /// Occurs after a command is processed successful.
        /// </summary>
        event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandFinished;

        /// <summary>
        /// Occurs after a command processing gave an error.
        /// </summary>
        event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandError;

        /// <summary>
        /// Occurs after a command was cancelled.
        /// </summary>
        event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandCanceled;

        /// <summary>
        /// Occurs after ps data of a page command was received.
        /// </summary>
        event EventHandler<LantavoExecutingCommandMultipagePsEventArgs> ExecutingCommandMultipagePs;

        /// <summary>
        /// Forwards scanner status from the cores without affecting the queue.
        /// </summary>
        event EventHandler<LantavoScannerStatusEventArgs> ScannerStatusReceived;

        #endregion // Events

        #region Methods

        /// <summary>
        /// Creates a specified number of graphics core/engine instances.
        /// </summary>
        /// <param name="numberOfGraphicsCores">
        /// The number of graphics cores to create.
        /// </param>
        void Initialize(int numberOfGraphicsCores,
            bool killIdleGraphicsEngines, string graphicsEngineDataPath,
            string graphicsEngineDebugPath, bool verbose);

        /// <summary>
        /// Creates a new <see cref="LantavoGffCommand"/> from the
        /// supplied parameter, reprioritizes it and processes
        /// the queue.
        /// </summary>
        /// <param name="parameter">
        /// The <see cref="LantavoGffCommandParameter"/> from wich
        /// a <see cref="LantavoGffCommand"/> will be created.
        /// </param>
        void AddCommandFromParameter(LantavoGffCommandParameter parameter);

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
        /// client defined information
        /// </param>
        void AddCommandFromParameter(LantavoGffCommandParameter parameter, long referenceId);

        /// <summary>
        /// Clears all commands from the queue.
        /// </summary>
        int ClearAllCommands();

        /// <summary>
        /// Clears all commands from the queue that have the 
        /// specified reference id.
        /// </summary>
        int ClearAllCommands(long referenceId);

        /// <summary>
        /// Clears all commands from the queue that match the 
        /// specified predicate.
        /// </summary>
        int ClearAllCommands(Func<LantavoGffCommand, bool> predicate);

        /// <summary>
        /// Takes the next <see cref="LantavoPrintCommand"/> from the
        /// queue if not empty and processes it.
        /// </summary>
        /// <remarks>
        /// Will do nothing if no free Gff core could be found or the queue is empty.
        /// </remarks>
        void ProcessNextCommand();

        /// <summary>
        /// Releases the graphics cores and marks the instance uninitialized; Initialize can be
        /// called again afterwards.
        /// </summary>
        void Stop();

        /// <summary>
        /// Asks the core manager to set up a core for scanner use; requires an initialized
        /// instance.
        /// </summary>
        void RequestCoreForScanner();

        #endregion // Methods
    }
}
