namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;

   /// <summary>
   /// Initializes an engine client after it has connected.
   /// </summary>
   public class LantavoIpcCommandInit : LantavoIpcCommand
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandInit" /> class.
      /// </summary>
      public LantavoIpcCommandInit()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoIpcCommandInit" /> class.
      /// </summary>
      /// <param name="id">The identifier of the core.</param>
      /// <param name="capturePath">The capture path.</param>
      /// <param name="dataPath">The graphics engine data path.</param>
      /// <param name="debugPath">The graphics engine debug path.</param>
      /// <param name="verbose">Whether the engine logs verbosely.</param>
      /// <param name="info">The identifier of the command.</param>
      public LantavoIpcCommandInit(int id, string capturePath, string dataPath, string debugPath, bool verbose, Guid info)
      {
         this.Id = id;
         this.CapturePath = capturePath;
         this.DataPath = dataPath;
         this.DebugPath = debugPath;
         this.Verbose = verbose;
         this.Info = info;
      }

      /// <summary>
      /// Gets or sets the identifier of the core.
      /// </summary>
      public int Id { get; set; }

      /// <summary>
      /// Gets or sets the capture path.
      /// </summary>
      public string CapturePath { get; set; }

      /// <summary>
      /// Gets or sets the graphics engine data path.
      /// </summary>
      public string DataPath { get; set; }

      /// <summary>
      /// Gets or sets the graphics engine debug path.
      /// </summary>
      public string DebugPath { get; set; }

      /// <summary>
      /// Gets or sets whether the engine logs verbosely.
      /// </summary>
      public bool Verbose { get; set; }
   }
}
