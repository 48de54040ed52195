using System;
using System.Linq;
using System.Security;
using System.Diagnostics.Contracts;

namespace De.Lantavo.GraphicsEngine
{
    /// <summary>
    /// A single graphics core that runs one command at a time and reports results and state through
    /// events.
    /// </summary>
    public interface ILantavoGraphicsCoreInstance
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
        /// Reports cost data for the command being executed.
        /// </summary>
        event EventHandler<LantavoExecutingCommandCostTrackingEventArgs> ExecutingCommandCostTracking;

        /// <summary>
        /// Reports progress of the command being executed.
        /// </summary>
        event EventHandler<LantavoExecutingCommandProgressEventArgs> ExecutingCommandProgress;

        /// <summary>
        /// Raised when the core itself fails, as opposed to a single command failing.
        /// </summary>
        event EventHandler<EventArgs> CoreFailed;

        /// <summary>
        /// Raised when the core is ready to accept commands.
        /// </summary>
        event EventHandler<EventArgs> CoreInitialized;

        event EventHandler<LantavoExecutingCommandMultipagePsEventArgs> ExecutingCommandMultipagePs;

        /// <summary>
        /// Carries graphics data produced by a command, after the matching init event.
        /// </summary>
        event EventHandler<LantavoExecutingCommandGraphicsDataEventArgs> ExecutingCommandGraphicsData;

        /// <summary>
        /// Announces graphics data before the data events for a command follow.
        /// </summary>
        event EventHandler<LantavoExecutingCommandGraphicsDataInitEventArgs> ExecutingCommandGraphicsDataInit;

        event EventHandler<LantavoScannerStatusEventArgs> ScannerStatusReceived;

        #endregion // Events

        #region Properties

        /// <summary>
        /// Gets whether this instance is currently busy
        /// processing.
        /// </summary>
        bool Busy { get; set; }

        /// <summary>
        /// The command currently executing on this core, if any.
        /// </summary>
        LantavoGffCommand CurrentCommand { get; }

        /// <summary>
        /// Gets a value determining whether this
        /// instance has been initialized.
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// Gets the unique identifier of this instance.
        /// </summary>
        int Id { get; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Executes a command from a <see cref="LantavoGffCommand"/> asynchrounously.
        /// </summary>
        /// <param name="gffCommand">
        /// The command to execute.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If the parameter <paramref name="gffCommand"/> is <c>null</c>.
        /// </exception>
        void ExecuteCommand(LantavoGffCommand gffCommand);

        #endregion // Methods
    }
}
