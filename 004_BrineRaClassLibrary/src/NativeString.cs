namespace BrineRaClassLibrary
{
    /// <summary>
    /// An unmanaged UTF-16 string, as the device helper hands it to its callback.
    /// </summary>
    public unsafe struct NativeString
    {
        public char* m_buffer;
        public int m_length;
    }
}
