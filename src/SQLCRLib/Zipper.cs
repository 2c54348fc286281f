/*
 * Compresses and uncompresses single files. CompressFile and UnCompressFile wrap ZipFile, or a
 * ZipInputStream read of one entry. They log any failure as an error and rethrow it. Compressing a
 * file onto its own path goes through a temporary copy. The GZ pair in the deprecated region does
 * similar work with GZipStream and is marked obsolete. Every method deletes an existing output
 * file before writing.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SQLCRLib
{
    public class Zipper
    {
        #region Depricated Log Compressing (Has been replace to Zip Compressing )

        [Obsolete("Use the new method CompressFile()")]
        public static void GZCompressFile(string inPath, string outPath)
        {
            FileStream inputStream = File.OpenRead(inPath);
            if (File.Exists(outPath))
            {
                File.Delete(outPath);
            }
            FileStream outputStream = File.Create(outPath);
            System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(outputStream, System.IO.Compression.CompressionMode.Compress);
            int bytesRead;
            // Copies in 4096-byte blocks until a read returns 0; the last pass writes zero bytes.
            // Closing the GZipStream also closes outputStream.
            do
            {
                byte[] buffer = new byte[4096];
                bytesRead = inputStream.Read(buffer, 0, buffer.Length);
                gzipStream.Write(buffer, 0, bytesRead);
            } while (bytesRead > 0);
            gzipStream.Flush();
            gzipStream.Close();
            inputStream.Close();
        }

        [Obsolete("Use the new method UnCompressFile()")]
        public static void GZUncompressFile(string inPath, string outPath)
        {
            FileStream inputStream = File.OpenRead(inPath);
            if (File.Exists(outPath))
            {
                File.Delete(outPath);
            }
            FileStream outputStream = File.Create(outPath);
            // In decompress mode the GZipStream reads from inputStream, and closing it at the end
            // closes inputStream too.
            System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(inputStream, System.IO.Compression.CompressionMode.Decompress);
            int bytesRead;
            do
            {
                byte[] buffer = new byte[4096];
                bytesRead = gzipStream.Read(buffer, 0, buffer.Length);
                outputStream.Write(buffer, 0, bytesRead);
            } while (bytesRead > 0);
            gzipStream.Close();
            outputStream.Flush();
            outputStream.Close();
        }
        #endregion

        public static void CompressFile(string inPath, string outPath)
        {
            string tempPath = "";
            try
            {
                // When input and output are the same path (ignoring case), the file is first
                // copied to "<path>.temp". This is needed because ZipFile deletes its output
                // before reading the input. For example, zipping "a.log" onto itself reads
                // "a.log.temp" and writes "a.log" with an entry named "a.log".
                if (inPath.Equals(outPath, StringComparison.OrdinalIgnoreCase))
                {
                    tempPath = inPath + ".temp";
                    File.Copy(inPath, tempPath, true);
                    ZipFile(tempPath, outPath, Path.GetFileName(outPath));
                    // If zipping throws, this delete is skipped and the .temp copy stays on disk.
                    File.Delete(tempPath);
                }
                else
                {
                    // The entry takes the output file's name, so "x.log" zipped to "x.zip" holds
                    // an entry named "x.zip".
                    ZipFile(inPath, outPath, Path.GetFileName(outPath));
                }
            }
            catch (Exception exception)
            {
                // Logged with both paths, then rethrown to the caller.
                Trace.TraceError(String.Format("File from path :{0} wasn't compressed into path:{1} because of ; Exception - {2} ", inPath, outPath, exception.ToString()));
                throw exception;
            }
        }
        /// <summary>
        /// Compresses a file in place, which takes the temporary-copy branch of the overload above.
        /// </summary>
        public static void CompressFile(string fileName)
        {
            string inPath = fileName;
            CompressFile(inPath, fileName);
        }
        /// <summary>
        /// Writes only the bytes of the archive's first entry to outPath; any further entries are
        /// ignored.
        /// </summary>
        public static void UnCompressFile(string inPath, string outPath)
        {
            try
            {
                if (File.Exists(outPath))
                {
                    File.Delete(outPath);
                }
                using (FileStream inputStream = File.OpenRead(inPath))
                {
                    using (FileStream outputStream = File.Create(outPath))
                    {
                        ZipInputStream zipStream = new ZipInputStream(inputStream);
                        zipStream.GetNextEntry();
                        int bytesRead;
                        do
                        {
                            byte[] buffer = new byte[4096];
                            bytesRead = zipStream.Read(buffer, 0, buffer.Length);
                            outputStream.Write(buffer, 0, bytesRead);
                        } while (bytesRead > 0);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError(String.Format("File from path :{0} wasn't decompressed into path:{1} because of ; Exception - {2} ", inPath, outPath, exception.ToString()));
                throw exception;
            }
        }


        /// <summary>
        /// Writes the input file as a single entry, named entryName after ZipEntry.CleanName, into
        /// a new archive at output using SharpZipLib.
        /// </summary>
        public static void ZipFile(string input, string output, string entryName)
        {
            //Method use ICSharpCode External Library (http://icsharpcode.net/OpenSource/SharpZipLib/)
            if (File.Exists(output))
            {
                File.Delete(output);
            }
            // CreateNew fails when the file exists, which is why any old output is deleted first.
            FileStream outputStream = new FileStream(output, FileMode.CreateNew);
            ZipOutputStream zipStream = new ZipOutputStream(outputStream);
            // Zip64 is off, so the archive uses the classic format with its 32-bit size fields.
            zipStream.UseZip64 = UseZip64.Off;
            ZipEntry entry = new ZipEntry(ZipEntry.CleanName(entryName));
            // The entry's size is set from the file length before any data is written.
            entry.Size = new FileInfo(input).Length;
            zipStream.PutNextEntry(entry);
            // FileShare.ReadWrite lets the file be read while another handle still has it open for
            // writing.
            FileStream inputStream = new FileStream(input, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            while (true)
            {
                // Copies one byte at a time until ReadByte returns -1 at end of file.
                int value = inputStream.ReadByte();
                if (value == -1)
                    break;
                zipStream.WriteByte((byte)value);
            }
            // Finish writes the archive's closing records; the output file stream is then closed
            // directly.
            zipStream.Finish(); zipStream.Flush();
            inputStream.Close();
            outputStream.Close();
        } 
    }
}
