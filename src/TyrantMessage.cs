/// <summary>
/// A message between the game's programs.
/// </summary>
public class TyrantMessage : TyrantSerializable
{
    /// <summary>
    /// Set by the server on every message it sends to a client, counting up per client.
    /// </summary>
    public byte serverMessageCounter;
}
