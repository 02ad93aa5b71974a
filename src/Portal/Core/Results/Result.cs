namespace Portal.Core.Results;

/// <summary>One reason an operation failed: a stable code and a message for the user.</summary>
public sealed record Error(string Code, string Message);

/// <summary>The outcome of an operation that returns no value.</summary>
public class Result
{
    protected Result(bool isSuccess, IReadOnlyList<Error> errors)
    {
        IsSuccess = isSuccess;
        Errors = errors;
    }

    public bool IsSuccess { get; }

    public bool IsFailure => !IsSuccess;

    public IReadOnlyList<Error> Errors { get; }

    public static Result Success() => new(true, []);

    public static Result Failure(string code, string message) => new(false, [new Error(code, message)]);

    public static Result Failure(IReadOnlyList<Error> errors) => new(false, errors);
}

/// <summary>The outcome of an operation that returns a value on success.</summary>
public sealed class Result<T> : Result
{
    private Result(bool isSuccess, T value, IReadOnlyList<Error> errors)
        : base(isSuccess, errors)
    {
        Value = value;
    }

    public T Value { get; }

    public static Result<T> Success(T value) => new(true, value, []);

    public static new Result<T> Failure(string code, string message) => new(false, default!, [new Error(code, message)]);

    public static new Result<T> Failure(IReadOnlyList<Error> errors) => new(false, default!, errors);
}
