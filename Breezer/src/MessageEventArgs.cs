/*
 * Event arguments carrying one message string fixed at construction.
 */
using System;

public sealed class MessageEventArgs : EventArgs
{
    private readonly string m_Message;

    public MessageEventArgs(string message)
    {
        m_Message = message;
    }

    public string Message
    {
        get { return m_Message; }
    }
}
