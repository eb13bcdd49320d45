/*
 * Exception whose sole constructor requires both a message and a cause.
 */
using System;

// ファイル、フォルダの操作に失敗した時の例外
public sealed class FileOperationException : Exception
{
    public FileOperationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
