/*
 * Declares a transport that is started with an owner and sends byte arrays, plus the owner
 * contract that receives string messages and exposes an ID.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    internal interface ITransport
    {
        void InitiateComms(ITransportOwner listener); 
        bool IsConnected { get;}
        bool SendMessage(byte[] byteArray);
        void CloseComms();
    }

    public interface ITransportOwner
    {
        int ID { get; }
        void ProcessMessage(object sender, string str);
    }
}
