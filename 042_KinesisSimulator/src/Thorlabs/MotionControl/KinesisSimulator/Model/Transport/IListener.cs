/*
 * Declares a listener that serves several endpoints keyed by int id and passes each accepted
 * socket to that endpoint's callback.
 */
using System.Net;
using System.Net.Sockets;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public delegate void OnClientAcceptDelegate(Socket socket);

    internal interface IListener
    {
        bool AddEndPoint(IPEndPoint endPoint, OnClientAcceptDelegate onClientAccept, int id);
        void RemoveEndPoint(int id);
        void CloseServer();
    }
}
