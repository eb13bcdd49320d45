/*
 * Exception with a message and an optional cause, which the tests expect when settings cannot be
 * read or handed over.
 */
using System;

// 設定の読み込み、書き込みに失敗した時の例外
public sealed class ConfigException : Exception
{
    public ConfigException(string message) : base(message)
    {
    }

    public ConfigException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
