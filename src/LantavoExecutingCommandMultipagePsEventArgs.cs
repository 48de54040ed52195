namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The data of a PostScript page file that a multipage PS command wrote.
   /// </summary>
   public class LantavoExecutingCommandMultipagePsEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoExecutingCommandMultipagePsEventArgs" /> class.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <param name="pageFilePath">The path of the page's file.</param>
      /// <param name="pageIndex">The index of the page.</param>
      public LantavoExecutingCommandMultipagePsEventArgs(LantavoGffCommand command, string pageFilePath, int pageIndex)
      {
         this.Command = command;
         this.PageFilePath = pageFilePath;
         this.PageIndex = pageIndex;
      }

      /// <summary>
      /// Gets the command.
      /// </summary>
      public LantavoGffCommand Command { get; private set; }

      /// <summary>
      /// Gets the path of the page's file.
      /// </summary>
      public string PageFilePath { get; private set; }

      /// <summary>
      /// Gets the index of the page.
      /// </summary>
      public int PageIndex { get; private set; }

      /// <summary>
      /// Gets or sets whether the command is to be interrupted.
      /// </summary>
      public bool DoInterrupt { get; set; }
   }
}
