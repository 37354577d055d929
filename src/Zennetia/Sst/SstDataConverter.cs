namespace Zennetia.Sst
{
    /// <summary>
    /// Numbers in the bytes an SST unit sends.
    /// </summary>
    public static class SstDataConverter
    {
        public static class BigEndian
        {
            public static ushort ConvertBytesToUInt16(byte[] buffer, int offset)
            {
                return (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
            }
        }
    }
}
