/// <summary>
/// The cipher of finalized sessions: each byte XORed with the key, repeated over the data. The
/// transform is its own inverse.
/// </summary>
public static class EncryptionTool
{
    public static byte[] Decrypt(byte[] data, byte[] key)
    {
        byte[] result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            result[i] = (byte)(data[i] ^ key[i % key.Length]);
        }
        return result;
    }
}
