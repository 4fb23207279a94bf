using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.TestClient
{
    /// <summary>
    /// The kind of operation a member offers to the test client.
    /// </summary>
    public enum Operations
    {
        Invalid,
        Get,
        Set,
        Both,
        Getter,
        Setter,
        Cmd,
        Request,
        Execute,
    }

    /// <summary>
    /// Marks a property or method that the test client lists, with the kind of operation it is.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, Inherited = true)]
    public class TestClientFunctions : Attribute
    {
        public TestClientFunctions(Operations mode)
        {
            Mode = mode;
        }

        public Operations Mode { get; }
    }

    /// <summary>
    /// Marks a member that sends a device message: its name, its message ID and the message group it
    /// belongs to. It carries no parameter index, so ParameterIndex is -1.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, Inherited = true)]
    public class TestClientMessage : TestClientFunctions
    {
        public TestClientMessage(Operations mode, string messageName, int messageID, string messageGroup)
            : base(mode)
        {
            MessageName = messageName;
            MessageID = messageID;
            MessageGroups = new List<string> { messageGroup };
            ParameterIndex = -1;
        }

        public string MessageName { get; }

        public int MessageID { get; }

        public List<string> MessageGroups { get; }

        public int ParameterIndex { get; }
    }

    /// <summary>
    /// Gives the fixed length of an array member, so the test client can show each element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class TestClientFixedArray : Attribute
    {
        public TestClientFixedArray(int length)
        {
            Length = length;
        }

        public int Length { get; }
    }
}
