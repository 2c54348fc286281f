/// <summary>
/// Decrypts data in place and returns the same array, XOR-ing each byte with key[1], the prior
/// ciphertext byte plus 3 and one byte from a linear congruential generator.
/// </summary>
internal static class PayloadDecryptor
{
    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        byte seed = key[1];
        int length = data.Length;
        byte previous = (byte)(length + 11 ^ seed + 7);
        uint rngState = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
        ushort rngBits = 0;
        for (int i = 0; i < length; i++)
        {
            // Each generator step yields 16 bits, used low byte first for even i and high byte for
            // odd i.
            if ((i & 1) == 0) { rngState = rngState * 214013 + 2531011; rngBits = (ushort)(rngState >> 16); }
            byte randomByte = (byte)rngBits; rngBits >>= 8;
            byte encrypted = data[i];
            data[i] = (byte)(encrypted ^ seed ^ (previous + 3) ^ randomByte);
            previous = encrypted;
        }
        return data;
    }
}
