using System;

namespace Garroza.Tiptoi.Common
{
    /// <summary>
    /// Success callback of every asynchronous operation.
    /// </summary>
    public delegate void OnComplete<T>(T result);

    /// <summary>
    /// Failure callback of every asynchronous operation.
    /// </summary>
    public delegate void OnError(Exception error);

    /// <summary>
    /// Progress of an asynchronous operation, from 0 to 1.
    /// </summary>
    public delegate void OnProgress(float progress);
}
