namespace IxlaRo.Sdk.Events;

public interface IPlatformEventBus
{
    /// <summary>
    /// Only types implementing IIxlaRoEvent can be published or subscribed to.
    /// </summary>
    Task PublishAsync<TEvent>(TEvent @event, CancellationToken ct = default) where TEvent : IIxlaRoEvent;
    /// <summary>
    /// Disposing the returned handle is the only way this contract offers to unsubscribe.
    /// </summary>
    IDisposable Subscribe<TEvent>(Func<TEvent, CancellationToken, Task> handler) where TEvent : IIxlaRoEvent;
    IDisposable SubscribeWithFilter<TEvent>(Func<TEvent, bool> filter, Func<TEvent, CancellationToken, Task> handler) where TEvent : IIxlaRoEvent;
}
