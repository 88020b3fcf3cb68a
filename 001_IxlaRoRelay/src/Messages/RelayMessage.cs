namespace IxlaRo.Relay.Messages;

/// <summary>
/// Base of every message the relay exchanges with the main container; the upstream link sends
/// each one to the hub method named after its type.
/// </summary>
public abstract record RelayMessage;
