namespace De.Lantavo.GraphicsEngine
{
   using System;

   /// <summary>
   /// The details of a page found by a size detection.
   /// </summary>
   public class LantavoPageDetailDetectEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoPageDetailDetectEventArgs" /> class.
      /// </summary>
      /// <param name="pageDetail">The page's details.</param>
      /// <param name="indexWithinPageDetails">The index of the page.</param>
      /// <param name="tag">The command's client defined information.</param>
      public LantavoPageDetailDetectEventArgs(LantavoPageDetail pageDetail, int indexWithinPageDetails, object tag)
      {
         this.PageDetail = pageDetail;
         this.IndexWithinPageDetails = indexWithinPageDetails;
         this.Tag = tag;
      }

      /// <summary>
      /// Gets the page's details.
      /// </summary>
      public LantavoPageDetail PageDetail { get; private set; }

      /// <summary>
      /// Gets the index of the page.
      /// </summary>
      public int IndexWithinPageDetails { get; private set; }

      /// <summary>
      /// Gets the command's client defined information.
      /// </summary>
      public object Tag { get; private set; }
   }
}
