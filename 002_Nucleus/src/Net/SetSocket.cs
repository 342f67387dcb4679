/*
 * Callback delegate that receives a System.Net.Sockets Socket and returns nothing.
 */
using System.Net.Sockets;

namespace Nucleus.Net
{
    public delegate void SetSocket(Socket socket);
}
