using System;

namespace PropertiesEngine;

public enum PropertyParserErrorTypes
{
    InvalidPropertyJsonFile,
}

/// <summary>
/// What went wrong: the error type, whether it only warns, and the exception behind it.
/// </summary>
public sealed class Error
{
    public string Code { get; private init; }
    public bool IsWarning { get; private init; }
    public Exception Exception { get; private init; }

    public static Error CreateFromEnum<T>(T code, bool isWarning, Exception exception) where T : Enum
    {
        return new Error { Code = code.ToString(), IsWarning = isWarning, Exception = exception };
    }
}

/// <summary>
/// A value or the error that kept it from being made.
/// </summary>
public sealed class Result<T>
{
    public T ResultValue { get; private init; }
    public Error Error { get; private init; }
    public bool IsSuccess => Error == null;

    public static Result<T> Ok(T value) => new Result<T> { ResultValue = value };

    public static Result<T> Failure(Error error) => new Result<T> { Error = error };
}
