/*
 * Bundles a socket, its thread, a receive flag, a buffer and outgoing byte arrays. The constructor
 * creates only the outgoing list and leaves the others null.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Nucleus.Net
{
    public class TcpSocketState
    {
        public Socket Socket;

        public Thread Thread;

        public bool KeepReceiving;

        public byte[] Buffer;

        public List<byte[]> BuffersToSend;

        public TcpSocketState()
        {
            this.BuffersToSend = new List<byte[]>();
        }

        public void Update()
        {
        }
    }
}
