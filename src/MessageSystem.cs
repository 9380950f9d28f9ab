using System;
using System.Collections.Generic;

/// <summary>
/// Passes messages between parts of the game: Send calls every receiver registered for that message,
/// in the order they registered.
/// </summary>
public static class MessageSystem
{
    private static readonly Dictionary<Message, List<Action<object>>> s_receivers = new Dictionary<Message, List<Action<object>>>();

    public static void Send(Message message, object data = null)
    {
        List<Action<object>> receivers;
        if (s_receivers.TryGetValue(message, out receivers))
        {
            // A receiver may stop receiving, or another start, while the message is handled.
            foreach (Action<object> receiver in receivers.ToArray())
            {
                receiver(data);
            }
        }
    }

    public static void Receive(Message message, Action<object> receiver)
    {
        List<Action<object>> receivers;
        if (!s_receivers.TryGetValue(message, out receivers))
        {
            receivers = new List<Action<object>>();
            s_receivers.Add(message, receivers);
        }
        receivers.Add(receiver);
    }

    public static void StopReceiving(Message message, Action<object> receiver)
    {
        List<Action<object>> receivers;
        if (s_receivers.TryGetValue(message, out receivers))
        {
            receivers.Remove(receiver);
        }
    }
}
