/*
 * Writes tagged log lines through SSCommon.WriteLog. Each of the four methods reads its caller's
 * stack frame and builds "[LEVEL] class : method : line : text", and the methods differ only in
 * the level tag.
 */
using System;
using System.Diagnostics;
using SupportTool.Commons;

// ログ出力クラス
public sealed class Logger
{
    // 例外をログに出力する
    public static void LogException(Exception ex)
    {
        // Frame 1 skips this method's own frame, so the class, method and line name whoever called
        // the logger; the other three methods do the same. The line number comes back as 0 when no
        // debug symbols are available.
        StackFrame frame = new StackFrame(1, true);
        string className = frame.GetMethod().ReflectedType.Name;
        string methodName = frame.GetMethod().Name;
        // Concatenating the exception calls its ToString, so the type, message and stack trace all
        // go into the line.
        SSCommon.WriteLog("[ERROR] " + className + " : " + methodName + " : " + frame.GetFileLineNumber() + " : " + ex);
    }

    // デバッグ情報をログに出力する
    public static void LogDebug(string message)
    {
        StackFrame frame = new StackFrame(1, true);
        string className = frame.GetMethod().ReflectedType.Name;
        string methodName = frame.GetMethod().Name;
        SSCommon.WriteLog("[DEBUG] " + className + " : " + methodName + " : " + frame.GetFileLineNumber() + " : " + message);
    }

    // 警告をログに出力する
    public static void LogWarning(string message)
    {
        StackFrame frame = new StackFrame(1, true);
        string className = frame.GetMethod().ReflectedType.Name;
        string methodName = frame.GetMethod().Name;
        SSCommon.WriteLog("[WARN] " + className + " : " + methodName + " : " + frame.GetFileLineNumber() + " : " + message);
    }

    // 情報をログに出力する
    public static void LogInfo(string message)
    {
        StackFrame frame = new StackFrame(1, true);
        string className = frame.GetMethod().ReflectedType.Name;
        string methodName = frame.GetMethod().Name;
        SSCommon.WriteLog("[INFO] " + className + " : " + methodName + " : " + frame.GetFileLineNumber() + " : " + message);
    }
}
