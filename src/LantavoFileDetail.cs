namespace De.Lantavo.GraphicsEngine
{
   using System.Collections.Generic;

   /// <summary>
   /// The details of a file.
   /// </summary>
   public class LantavoFileDetail
   {
      /// <summary>
      /// Gets or sets the number of pages.
      /// </summary>
      public int PageCount { get; set; }

      /// <summary>
      /// Gets or sets the details of the pages.
      /// </summary>
      public List<LantavoPageDetail> PageDetails { get; set; }
   }
}
