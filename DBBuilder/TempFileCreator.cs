/*
 * Writes a string to a file, replacing any existing content, and closes the writer.
 */
using System.IO;

namespace DBBuilder
{
    public static class TempFileCreator
    {
        public static void CreateTempFile(string filePath, string data)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.Write(data);
            }
        }
    }
}
