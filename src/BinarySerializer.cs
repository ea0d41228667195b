/*
 * Writes any object graph to a file with .NET binary formatting and reads one back, casting the
 * result to the requested type.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class BinarySerializer {
  public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false) {
    // With append, each call adds another serialized object after the existing bytes; otherwise
    // the file is truncated first.
    using (Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create)) {
      var binaryFormatter = new BinaryFormatter();
      binaryFormatter.Serialize(stream, objectToWrite);
    }
  }

  public static T ReadFromBinaryFile<T>(string filePath) {
    using (Stream stream = File.Open(filePath, FileMode.Open)) {
      var binaryFormatter = new BinaryFormatter();
      return (T)binaryFormatter.Deserialize(stream);
    }
  }
}
