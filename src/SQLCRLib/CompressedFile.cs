/*
 * Unpacks a compressed archive into a temporary copy and later deletes that copy. BeginUsing
 * checks the archive's first bytes for a gzip header, then decompresses with the matching Zipper
 * method into the temp directory and returns that path. StopUsing, also run by the finalizer,
 * deletes the copy. Callers should use the returned path only between these two calls.
 */
using System;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;

using NetWrixLib;

namespace SQLCRLib
{
	public class CompressedFile
	{
		#region Constructors
		public CompressedFile(string filename)
		{
			archivepath = filename;
			filepath = String.Empty;

			isGzipped = false;
		}

		~CompressedFile()
		{
			StopUsing();
		}
		#endregion


		#region Methods
		public string BeginUsing()
		{
			bool isGzipped = IsGzipFile(archivepath);
			// The copy keeps the archive's file name, so archives with the same name share one
			// temp path.
			string UncompressedPath = Path.GetTempPath() + Path.GetFileName(archivepath);
			if (isGzipped)
			{
				Zipper.GZUncompressFile(archivepath, UncompressedPath);
			}
			else
			{
				Zipper.UnCompressFile(archivepath, UncompressedPath);
			}
			
			// From here on filepath names the temporary copy, which is what StopUsing deletes; the
			// archive itself is never deleted.
			filepath = UncompressedPath;

			this.isGzipped = isGzipped;

			return filepath;
		}

		public void StopUsing()
		{
			try
			{
				// filepath is empty before BeginUsing and after StopUsing, so repeated calls
				// delete nothing; delete errors are ignored.
				if (File.Exists(filepath))
					File.Delete(filepath);
			}
			catch {}

			filepath = String.Empty;
		}
		#endregion

        private static bool IsGzipFile(string path)
        {
            // A gzip stream starts with bytes 31 and 139; a shorter file yields -1 from ReadByte,
            // giving false.
            int[] magicArray = new int[] { 31, 139 };
            bool result = true;
            using (FileStream fileStream = System.IO.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                foreach (int i in magicArray)
                {
                    if (i != fileStream.ReadByte())
                    {
                        result = false;
                        break;
                    }
                }
                fileStream.Close();
            }
            return result;
        }

        #region Private Properties

        private string archivepath;
        private string filepath;
        private bool isGzipped;

        #endregion
    }
}
