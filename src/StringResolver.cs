/*
 * Maps integer ids to strings read from an embedded resource, caching and interning each result.
 * The first call opens the resource, reads a header that decides whether entries share one key,
 * and folds caller and assembly checks into a shared state value. Each lookup seeks to the id's
 * entry, reads its key and a length word, decrypts with PayloadDecryptor, may XOR with the public
 * key token, expands through Decompress, and decodes single-byte or UTF-16 text. The static fields
 * are touched only under the cache lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

internal static class StringResolver
{
   private static BinaryReader reader;
   private static byte[] sharedKey;
   private static short keyLength;
   private static int state;
   private static byte[] publicKeyToken;

   /// <summary>
   /// The capacity equals the entry count at which the reader and keys are released below.
   /// </summary>
   private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(1320);

   [MethodImpl(MethodImplOptions.NoInlining)]
   internal static string ResolveString(int id)
   {
      // The lock serialises all resolution; alias entries recurse into this method, which Monitor
      // allows on the same thread.
      lock (cache)
      {
         string text;
         if (cache.TryGetValue(id, out text))
            return text;

         if (reader == null)
         {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            state = 1610370;
            Stream stream = assembly.GetManifestResourceStream("\u2000\u200A\u200A\u2000\u2005\u2003\u200B\u2005\u2001\u2000");
            int depth = 1;
            // After skipping one frame, frame 0 is ResolveString's caller; a null or
            // RuntimeMethodHandle declaring type toggles extra bits in state.
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(depth, false);
            state ^= 6470 | depth;
            depth -= 1;
            System.Diagnostics.StackFrame frame = trace.GetFrame(depth);
            System.Reflection.MethodBase method = frame == null ? null : frame.GetMethod();
            state ^= depth + 128;
            Type callerType = method == null ? null : method.DeclaringType;
            if (frame == null)
               state ^= 219315;
            bool unexpectedCaller = callerType == typeof(System.RuntimeMethodHandle);
            state ^= 160;
            if (!unexpectedCaller)
            {
               unexpectedCaller = callerType == null;
               if (unexpectedCaller)
                  state ^= 219283;
            }
            // Every XOR into state here feeds comparisons made during each lookup, so reordering
            // or dropping a step changes which branches run there.
            if (unexpectedCaller == (trace != null)) { state ^= 32; }
            state ^= 6502 | depth + 1;
            reader = new BinaryReader(stream);
            short header = (short)(reader.ReadInt16() ^ unchecked((short)~-(-~-~~-~-~5359)));
            // A zero header means there is no shared key: the next word gives a fixed per-entry
            // key size, or -1 when each entry stores its own size.
            if (header == 0)
               keyLength = (short)(reader.ReadInt16() ^ unchecked((short)(~-(-~-~~-~-~581125374) ^ 581117598)));
            else
               sharedKey = reader.ReadBytes(header);
            System.Reflection.AssemblyName assemblyName;
            try { assemblyName = assembly.GetName(); } catch { assemblyName = new System.Reflection.AssemblyName(assembly.FullName); }
            publicKeyToken = assemblyName.GetPublicKeyToken();
            // An empty token is stored as null, so the token check treats it the same as having no
            // token.
            if (publicKeyToken != null && publicKeyToken.Length == 0) publicKeyToken = null;
            state = state & 268435314 ^ 6788;
         }
         // XOR-ing the id with a constant gives its entry's byte offset, and that offset also
         // masks the size and length words.
         int offset = id ^ -815908866;
         reader.BaseStream.Position = offset;
         byte[] key;
         if (sharedKey != null)
            key = sharedKey;
         else
         {
            short size;
            if (keyLength == -1)
               size = (short)(reader.ReadInt16() ^ -22348 ^ offset);
            else
               size = keyLength;
            if (size == 0)
               key = null;
            else
               key = reader.ReadBytes(size);
         }
         int length = reader.ReadInt32() ^ offset ^ unchecked(-~~-~-~-~117270940);
         // A length of -2 marks an alias: four shuffled bytes give another id, whose text is
         // returned without caching it under this id.
         if (length == -2)
         {
            byte[] alias = reader.ReadBytes(4);
            int target = -117270943;
            target = (alias[2] | alias[3] << 16 | alias[0] << 8 | alias[1] << 24) ^ -target;
            return ResolveString(target);
         }
         // The top bit flags single-byte text, bit 30 flags compressed data, and the low 30 bits
         // give the stored byte count.
         bool isAscii = ((length & int.MinValue) != 0);
         bool isCompressed = ((length & 1073741824) != 0);
         length &= 1073741823;
         byte[] decrypted = PayloadDecryptor.Decrypt(key, reader.ReadBytes(length));
         int index, mask;
         // index & 7 cycles through the token's eight bytes, each rotated left by three bits
         // before the XOR.
         if ((publicKeyToken != null) == (state == 1607814))
            for (index = 0; index < length; index++)
            {
               mask = publicKeyToken[index & 7]; mask = (byte)(mask << 3 | mask >> 5); decrypted[index] = (byte)(decrypted[index] ^ mask);
            }
         int check = state;
         check -= 12;
         byte[] content;
         int contentLength;
         if (!isCompressed)
         {
            content = decrypted;
            contentLength = length;
         }
         else
         {
            // The first four decrypted bytes hold the expanded size, ordered 1, 0, 3, 2 from high
            // to low byte; decompression starts after them.
            contentLength = decrypted[2] | decrypted[0] << 16 | decrypted[3] << 8 | decrypted[1] << 24;
            content = new byte[contentLength];
            Decompress(decrypted, 4, content);
         }
         if (isAscii && check == 1607802)
         {
            char[] chars = new char[contentLength];
            for (int i = 0; i < contentLength; i++) chars[i] = (char)content[i];
            text = new string(chars);
         }
         else { text = System.Text.Encoding.Unicode.GetString(content, 0, content.Length); }
         check += 127 + (check & 3) << 5;
         // When check is not the expected value, the decoded text is replaced by a hex number
         // derived from id, length and check.
         if (check != 1611930)
            text = ((id + length ^ 936568 ^ check & 1293).ToString("X"));
         text = string.Intern(text);
         cache.Add(id, text);
         // At 1320 cached entries the reader and keys are released; a later uncached id reopens
         // the resource because reader is null again.
         if (cache.Count == 1320)
         {
            reader.Close();
            reader = null;
            publicKeyToken = null;
            sharedKey = null;
         }
         return text;
      }
   }

   /// <summary>
   /// LZ-style expander: a flag byte precedes each group of eight items, a set bit marking a
   /// two-byte back-reference and a clear bit one literal byte. Count is (first byte &gt;&gt; 2) +
   /// 3, so 3 to 66, and distance is the low ten bits of both bytes. For 0x08 0x05, count is 2 + 3
   /// = 5 and distance 5. Returns -1 when a distance reaches before the output start.
   /// </summary>
   private static int Decompress(byte[] input, int position, byte[] output)
   {
      int outPos = 0;
      int flags = 0;
      int bit = 128;
      while (outPos < output.Length)
      {
         // bit starts at 128 so the first shift reaches 256 and loads a flag byte before any item
         // is read.
         if ((bit <<= 1) == 256)
         {
            bit = 1;
            flags = input[position++];
         }
         if ((flags & bit) != 0)
         {
            int count = (input[position] >> 2) + 3;
            int distance = (((input[position] << 8) | input[position + 1]) & 1023);
            position += 2;
            int source = outPos - distance;
            if (source < 0)
               return -1;
            while (((count = count - 1) >= 0) && outPos < output.Length) output[outPos++] = output[source++];
         }
         else
            output[outPos++] = input[position++];
      }
      return 0;
   }

}
