/*
 * Callback delegate that receives a byte array buffer and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetByteBuffer(byte[] buffer);
}
