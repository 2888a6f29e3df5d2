/*
 * Each instance allocates a 100000-byte array and holds no other state.
 */
namespace ZENVAREL.galnelin.Template.Parts
{
    public class MemLeak
    {
        /// <summary>
        /// Allocated when the object is constructed; nothing in the class reads or writes it
        /// afterwards.
        /// </summary>
        private byte[] m_sMem = new byte[100000];
    }
}
