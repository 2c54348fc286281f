/*
 * Tests for file helpers: Zipper compression with CompressedFile unpacking, the Funcs path and
 * directory helpers, time and text trimming, and DeepCopy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SQLCRLib.Tests
{
    public class FileHelperTests
    {
        [Fact]
        public void Zipper_CompressedFile_UnpacksZipAndGzipToATemporaryCopy()
        {
            using (TempDir dir = new TempDir())
            {
                File.WriteAllText(dir.File("a.log"), "zip text");
                // The one-argument CompressFile replaces the file's content with its zip archive,
                // as the check below shows.
                Zipper.CompressFile(dir.File("a.log"));
                File.WriteAllText(dir.File("plain.txt"), "gzip text");
#pragma warning disable 618
                Zipper.GZCompressFile(dir.File("plain.txt"), dir.File("b.log"));
#pragma warning restore 618
                // plain.txt is held open for writing, with ReadWrite sharing, while it is zipped
                // into c.zip, so the zip step must still be able to read it.
                using (new FileStream(dir.File("plain.txt"), FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    Zipper.CompressFile(dir.File("plain.txt"), dir.File("c.zip"));
                }

                Assert.NotEqual("zip text", File.ReadAllText(dir.File("a.log")));
                foreach (KeyValuePair<string, string> file in new Dictionary<string, string> { { "a.log", "zip text" }, { "b.log", "gzip text" }, { "c.zip", "gzip text" } })
                {
                    CompressedFile cf = new CompressedFile(dir.File(file.Key));
                    // BeginUsing unpacks to a temporary copy and returns its path, and StopUsing
                    // deletes that copy.
                    string copy = cf.BeginUsing();
                    Assert.Equal(file.Value, File.ReadAllText(copy));
                    cf.StopUsing();
                    Assert.False(File.Exists(copy));
                }
                File.WriteAllText(dir.File("c.log"), "not an archive");
                CompressedFile broken = new CompressedFile(dir.File("c.log"));
                // A non-archive makes BeginUsing throw, and StopUsing afterwards must neither fail
                // nor delete the original.
                Assert.ThrowsAny<Exception>(() => broken.BeginUsing());
                broken.StopUsing();
                Assert.True(File.Exists(dir.File("c.log")));
            }
        }

        [Fact]
        public void Funcs_Combine_JoinsWithExactlyOneSeparator()
        {
            char sep = Path.DirectorySeparatorChar;

            // A trailing separator and a leading separator collapse to one. A null first part
            // leaves a leading separator, and a null start with no parts gives null.
            Assert.Equal("a" + sep + "b", Funcs.Combine("a" + sep, sep + "b"));
            Assert.Equal(sep + "b", Funcs.Combine(null, "b"));
            Assert.Equal("a" + sep + "b" + sep + "c", Funcs.Combine("a", "b", "c"));
            Assert.Null(Funcs.Combine(null, new string[0]));
        }

        [Fact]
        public void Funcs_CreateDirectory_AndManagedObjectOfADump()
        {
            using (TempDir dir = new TempDir())
            {
                string serverDir = Path.Combine(dir.Path, "MO", "server");

                Funcs.CreateDirectory(serverDir);

                Assert.True(Directory.Exists(serverDir));
                // The managed object name is the directory two levels above the dump file.
                Assert.Equal("MO", Funcs.GetMONameByDump(Path.Combine(serverDir, "dump")));
            }
        }

        [Fact]
        public void TimeAndTextHelpers()
        {
            Assert.Equal(new DateTime(2026, 2, 3, 4, 5, 6), Funcs.GetTimeWithoutMillisecond(new DateTime(2026, 2, 3, 4, 5, 6, 789)));
            // Tab, space, CR and LF are trimmed, but the non-breaking space is kept.
            Assert.Equal("a b\u00a0", HelpFuncs.TrimEmptyChars("\t a b\u00a0\r\n"));
            Assert.Null(HelpFuncs.TrimEmptyChars(null));
        }

        [Fact]
        public void DeepCopy_GivesAnIndependentCopy()
        {
            ServerSessions.Version1.ServerSession ss = new ServerSessions.Version1.ServerSession();
            ss.ServerTrace.PathToLog = "log";

            ServerSessions.Version1.ServerSession copy = HelpFuncs.DeepCopy(ss);
            // Changing the copy's nested ServerTrace must leave the original untouched, which
            // shows that nested objects are copied too.
            copy.ServerTrace.PathToLog = "changed";

            Assert.Equal("log", ss.ServerTrace.PathToLog);
            Assert.Equal(ss.StartTime, copy.StartTime);
            Assert.Null(HelpFuncs.DeepCopy<ServerSessions.Version1.ServerSession>(null));
        }
    }
}
