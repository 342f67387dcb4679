namespace Nucleus.Net
{
    using System.Net.Sockets;

    //
    // The StateObject class is used to store information about a 
    // connection while the AsyncSocket is used to retrieve that 
    // information
    //
    public class SocketState
    {
        // Size of the buffer to receive data
        public const int BufferSize = 10;

        // The buffer to store incoming data
        public byte[] Buffer = new byte[BufferSize];
        // The socket
        public Socket Socket;

        // How much have we received so far
        public int TotalSize;
    }
}
