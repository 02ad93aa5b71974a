namespace Portal.Protocol;

/// <summary>A logged-in session; its id is also the token that resumes it.</summary>
public sealed record SessionInfo(string SessionId, string CharacterName);

/// <summary>Payload of "login.request".</summary>
public sealed record LoginRequest(string Username, string Password);

/// <summary>Payload of "login.response".</summary>
public sealed record LoginResponse(bool Success, SessionInfo? Session, string? ErrorCode, string? ErrorMessage);

/// <summary>Payload of "session.resume.request".</summary>
public sealed record SessionResumeRequest(string SessionToken);

/// <summary>Payload of "session.resume.response".</summary>
public sealed record SessionResumeResponse(bool Success, SessionInfo? Session, string? ErrorCode, string? ErrorMessage);
