namespace De.Lantavo.GraphicsEngine.Ipc
{
   using Common;
   using System;
   using System.Diagnostics;
   using System.IO;
   using System.IO.Pipes;
   using System.Threading;

   /// <summary>
   /// Starts an engine client program and exchanges messages with it over a named pipe.
   /// </summary>
   internal class LantavoIpcServer : IDisposable
   {
      /// <summary>
      /// The lock that keeps the messages of several senders apart.
      /// </summary>
      private readonly object _sendLock = new object();

      /// <summary>
      /// The pipe to the client.
      /// </summary>
      private NamedPipeServerStream _pipe;

      /// <summary>
      /// The client process this instance started.
      /// </summary>
      private Process _process;

      /// <summary>
      /// Whether this instance has been disposed.
      /// </summary>
      private volatile bool _disposed;

      /// <summary>
      /// Occurs for each message received from the client.
      /// </summary>
      public event EventHandler<LantavoDataReceivedEventArgs> DataReceived;

      /// <summary>
      /// Occurs when the client has connected.
      /// </summary>
      public event EventHandler<EventArgs> ClientConnected;

      /// <summary>
      /// Occurs when the pipe has ended or broken.
      /// </summary>
      public event EventHandler<LantavoIpcErrorEventArgs> ConnectionFailed;

      /// <summary>
      /// Opens the pipe, starts the client program and waits in the background for it to connect.
      /// </summary>
      /// <param name="clientProcessPath">The path of the client program.</param>
      /// <param name="pipeName">The name of the pipe.</param>
      /// <param name="arguments">The command line after the pipe name.</param>
      /// <exception cref="FileNotFoundException">If the client program does not exist.</exception>
      public void Start(string clientProcessPath, string pipeName, string arguments)
      {
         if (!File.Exists(clientProcessPath))
         {
            throw new FileNotFoundException("The graphics engine client program was not found.", clientProcessPath);
         }

         this._pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
         this._process = Process.Start(new ProcessStartInfo(clientProcessPath, pipeName + " " + arguments) { UseShellExecute = false });
         new Thread(this.Listen) { IsBackground = true, Name = pipeName }.Start();
      }

      /// <summary>
      /// Sends a message to the client.
      /// </summary>
      /// <param name="command">The message.</param>
      public void SendCommand(LantavoIpcCommand command)
      {
         lock (this._sendLock)
         {
            command.Write(this._pipe);
         }
      }

      /// <summary>
      /// Closes the pipe and ends the client process; raises no event afterwards.
      /// </summary>
      public void Dispose()
      {
         if (this._disposed)
         {
            return;
         }

         this._disposed = true;
         if (this._pipe != null)
         {
            this._pipe.Dispose();
         }

         if (this._process != null)
         {
            try
            {
               this._process.Kill();
            }
            catch (InvalidOperationException ex)
            {
               LantavoTracer.TraceException(ex);
            }

            this._process.Dispose();
         }
      }

      /// <summary>
      /// Waits for the client to connect and reads its messages until the pipe ends or breaks.
      /// </summary>
      private void Listen()
      {
         try
         {
            this._pipe.WaitForConnection();
            LantavoNewToolsPortable.Raise(this.ClientConnected, this, EventArgs.Empty);
            LantavoIpcCommand command;
            while ((command = LantavoIpcCommand.Read(this._pipe)) != null && !this._disposed)
            {
               LantavoNewToolsPortable.Raise(this.DataReceived, this, new LantavoDataReceivedEventArgs(command));
            }

            throw new EndOfStreamException("The graphics engine client closed the pipe.");
         }
         catch (Exception ex)
         {
            if (!this._disposed)
            {
               LantavoNewToolsPortable.Raise(this.ConnectionFailed, this, new LantavoIpcErrorEventArgs(ex));
            }
         }
      }
   }
}
