/// <summary>
/// Turns the multiplayer track (ints) into bytes for sending and back. Each int takes four bytes,
/// lowest byte first, so every client decodes the same values in the same order.
/// </summary>
public static class MathHelper
{
    public static byte[] GetByteArrayFromIntArray(int[] intArray)
    {
        if (intArray == null)
        {
            return null;
        }

        byte[] byteArray = new byte[intArray.Length * 4];
        for (int i = 0; i < intArray.Length; i++)
        {
            int value = intArray[i];
            byteArray[i * 4] = (byte)value;
            byteArray[i * 4 + 1] = (byte)(value >> 8);
            byteArray[i * 4 + 2] = (byte)(value >> 16);
            byteArray[i * 4 + 3] = (byte)(value >> 24);
        }
        return byteArray;
    }

    /// <summary>
    /// Returns null when the bytes are not a whole number of ints, as from a broken packet.
    /// </summary>
    public static int[] GetIntArrayFromByteArray(byte[] byteArray)
    {
        if (byteArray == null || byteArray.Length % 4 != 0)
        {
            return null;
        }

        int[] intArray = new int[byteArray.Length / 4];
        for (int i = 0; i < intArray.Length; i++)
        {
            intArray[i] = byteArray[i * 4]
                | (byteArray[i * 4 + 1] << 8)
                | (byteArray[i * 4 + 2] << 16)
                | (byteArray[i * 4 + 3] << 24);
        }
        return intArray;
    }
}
