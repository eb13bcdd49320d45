/*
 * Builds the tool's folder paths on first request and caches each in a static field, so later
 * calls return the same string. The config folder sits beside the executable. Data lives under the
 * user's local AppData: the data root holds a Config folder, which in turn holds Log, Backup and
 * TMP. CreateDirectory and CopyDirectoryContents wrap any failure in FileOperationException with
 * the paths involved.
 */
using System;
using System.IO;

// パス取得Utility
public sealed class PathProvider
{
    // 実行ファイルのフォルダ
    private static string strBaseDirectory;

    // 実行ファイルのフォルダ
    public static string BaseDirectory()
    {
        // The lookup runs only while the field is null, and gives the folder of the running
        // assembly rather than the working directory.
        if (null == strBaseDirectory)
        {
            strBaseDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
        return strBaseDirectory;
    }

    // 設定フォルダ
    private static string strConfigDirectory;

    // 設定フォルダ
    public static string ConfigDirectory()
    {
        if (null == strConfigDirectory)
        {
            strConfigDirectory = BaseDirectory() + Path.DirectorySeparatorChar + "Config";
        }
        return strConfigDirectory;
    }

    // データ用親フォルダ
    private static string strDataRootDirectory;

    // データ用親フォルダ
    public static string DataRootDirectory()
    {
        if (null == strDataRootDirectory)
        {
            // If USERPROFILE is undefined, ExpandEnvironmentVariables leaves the text unchanged,
            // so the path keeps the literal %USERPROFILE%.
            strDataRootDirectory = Environment.ExpandEnvironmentVariables(@"%USERPROFILE%" + Path.DirectorySeparatorChar + @"AppData\Local") + Path.DirectorySeparatorChar + @"Valbeto_ix_tool" + Path.DirectorySeparatorChar + @"FirmUpdateTool";
        }
        return strDataRootDirectory;
    }

    // アプリケーションデータフォルダ
    private static string strAppDataDirectory;

    // アプリケーションデータフォルダ
    public static string AppDataDirectory()
    {
        if (null == strAppDataDirectory)
        {
            strAppDataDirectory = DataRootDirectory() + Path.DirectorySeparatorChar + "Config";
        }
        return strAppDataDirectory;
    }

    // ログフォルダ
    private static string strLogDirectory;

    // ログフォルダ
    public static string LogDirectory()
    {
        if (null == strLogDirectory)
        {
            strLogDirectory = AppDataDirectory() + Path.DirectorySeparatorChar + "Log";
        }
        return strLogDirectory;
    }

    // バックアップフォルダ
    private static string strBackupDirectory;

    // バックアップフォルダ
    public static string BackupDirectory()
    {
        if (null == strBackupDirectory)
        {
            strBackupDirectory = AppDataDirectory() + Path.DirectorySeparatorChar + "Backup";
        }
        return strBackupDirectory;
    }

    // テンポラリ用フォルダ
    private static string strTempDirectory;

    // テンポラリ用フォルダ
    public static string TempDirectory()
    {
        if (null == strTempDirectory)
        {
            strTempDirectory = AppDataDirectory() + Path.DirectorySeparatorChar + "TMP";
        }
        return strTempDirectory;
    }

    // フォルダを作成する
    public static void CreateDirectory(string folder, FileAttributes fileAttributes)
    {
        try
        {
            // Attributes are applied only to a folder created by this call; an existing folder
            // keeps its own.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                //フォルダの属性を変更する
                DirectoryInfo di = new DirectoryInfo(folder);
                di.Attributes = fileAttributes;
            }
        }
        catch (Exception ex)
        {
            throw new FileOperationException("フォルダー作成に失敗しました。 : " + folder, ex);
        }
    }

    // フォルダ内のファイルをコピーする(既存のファイルは上書きしない)
    public static void CopyDirectoryContents(string sourcePath, string destinationPath, bool isDestinationMakeDirectory, bool includeOldFiles)
    {
        try
        {
            if (isDestinationMakeDirectory)
            {
                CreateDirectory(destinationPath, FileAttributes.Normal);
            }

            //フォルダの属性をコピー先にも反映
            File.SetAttributes(destinationPath, File.GetAttributes(sourcePath));

            // The trailing separator lets file names be appended directly: D:\out becomes D:\out\,
            // and a.txt is copied to D:\out\a.txt.
            if (destinationPath[destinationPath.Length - 1] != Path.DirectorySeparatorChar)
                destinationPath += Path.DirectorySeparatorChar;

            //フォルダ以下のファイルをコピー
            foreach (string file in Directory.GetFiles(sourcePath))
            {
                string copyTargetFile = destinationPath + Path.GetFileName(file);

                // Only top-level files are copied, not subfolders, and a file already at the
                // destination is left as it is.
                if (!File.Exists(copyTargetFile))
                {
                    File.Copy(file, copyTargetFile);
                }
            }
        }
        catch (Exception ex)
        {
            throw new FileOperationException("フォルダーのコピーに失敗しました。 コピー元= " + sourcePath + ", コピー先= " + destinationPath, ex);
        }
    }
}
