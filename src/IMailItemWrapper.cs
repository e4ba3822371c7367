/*
 * Disposable wrapper over a mail item that reads its subject, conversation index, actors,
 * recipients and sent state as strings.
 */
namespace teldeRa
{
    using System;

    public interface IMailItemWrapper : IDisposable
    {
        string GetSubject();

        string GetConversationIndexEx();

        string GetActors();

        string GetActorsEx();

        string GetToAddresses();

        bool Sent { get; }
    }
}
