namespace De.Lantavo.GraphicsEngine.Ipc
{
   using System;
   using System.IO;
   using System.Text;
   using System.Text.Json;

   /// <summary>
   /// A message between a graphics core and its engine client, in either direction.
   /// </summary>
   public abstract class LantavoIpcCommand
   {
      /// <summary>
      /// Gets or sets the identifier of the command the message belongs to.
      /// </summary>
      public Guid Info { get; set; }

      /// <summary>
      /// Reads the next message from a stream.
      /// </summary>
      /// <param name="stream">The stream.</param>
      /// <returns>The message; <c>null</c> at the end of the stream.</returns>
      public static LantavoIpcCommand Read(Stream stream)
      {
         using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
         {
            string typeName;
            try
            {
               typeName = reader.ReadString();
            }
            catch (EndOfStreamException)
            {
               return null;
            }

            Type type = typeof(LantavoIpcCommand).Assembly.GetType(typeName, true);
            return (LantavoIpcCommand)JsonSerializer.Deserialize(reader.ReadString(), type);
         }
      }

      /// <summary>
      /// Writes this message to a stream: its type's full name and its JSON text, each length-prefixed.
      /// </summary>
      /// <param name="stream">The stream.</param>
      public void Write(Stream stream)
      {
         using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
         {
            writer.Write(this.GetType().FullName);
            writer.Write(JsonSerializer.Serialize(this, this.GetType()));
         }

         stream.Flush();
      }
   }
}
