namespace Portal.Protocol;

public enum MessageCategory
{
    /// <summary>A request from the client.</summary>
    Command,
    /// <summary>The server's answer to a command, under the command's correlation id.</summary>
    Response,
    /// <summary>A message the server pushes on its own.</summary>
    Event,
    /// <summary>A protocol error reported by the server.</summary>
    Error
}
