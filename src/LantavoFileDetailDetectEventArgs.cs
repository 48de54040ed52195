namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The details of a file found by a size detection.
   /// </summary>
   public class LantavoFileDetailDetectEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoFileDetailDetectEventArgs" /> class.
      /// </summary>
      /// <param name="fileDetail">The file's details.</param>
      /// <param name="tag">The command's client defined information.</param>
      /// <param name="logFile">The log file of the command.</param>
      public LantavoFileDetailDetectEventArgs(LantavoFileDetail fileDetail, object tag, string logFile)
      {
         this.FileDetail = fileDetail;
         this.Tag = tag;
         this.LogFile = logFile;
      }

      /// <summary>
      /// Gets the file's details.
      /// </summary>
      public LantavoFileDetail FileDetail { get; private set; }

      /// <summary>
      /// Gets the command's client defined information.
      /// </summary>
      public object Tag { get; private set; }

      /// <summary>
      /// Gets the log file of the command.
      /// </summary>
      public string LogFile { get; private set; }
   }
}
