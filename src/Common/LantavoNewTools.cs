namespace De.Lantavo.Common
{
   using System.IO;

   /// <summary>
   /// Holds helpers for file system access.
   /// </summary>
   public static class LantavoNewTools
   {
      /// <summary>
      /// Gets the system's temp folder.
      /// </summary>
      /// <returns>The path of the temp folder.</returns>
      public static string GetTempPath()
      {
         return Path.GetTempPath();
      }
   }
}
