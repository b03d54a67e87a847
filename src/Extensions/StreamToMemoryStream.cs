/*
 * Copies the rest of one stream into another in 16 KB chunks until Read returns zero; neither
 * stream is rewound or closed.
 */
using System.IO;

namespace LorroTix.Extensions
{
    static class StreamToMemoryStream
    {
        public static void CopyStream(this Stream input, Stream output)
        {
            byte[] buffer = new byte[16 * 1024];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }
    }
}
