namespace De.Lantavo.GraphicsEngine
{
   using System;
   using System.IO;

   /// <summary>
   /// Locates the graphics engine client program.
   /// </summary>
   internal static class LantavoGraphicsEngineFactoryFactory
   {
      /// <summary>
      /// Gets the path of the graphics engine client program beside the running application.
      /// </summary>
      /// <returns>The program's path.</returns>
      public static string ClientProcessPath()
      {
         string fileName = OperatingSystem.IsWindows() ? "LantavoGraphicsEngineClient.exe" : "LantavoGraphicsEngineClient";
         return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
      }
   }
}
