/// <summary>
/// Exposes named strings from one embedded resource set through static accessors. Every accessor
/// goes through GetResourceManager, which builds the manager on first use and reuses it afterwards.
/// Each lookup passes the culture stored by SetCulture, so calling SetCulture before reading
/// switches the language of all later lookups.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed class LocalizedStrings
{
    private static global::System.Resources.ResourceManager resourceMan;
    /// <summary>
    /// Stays null until SetCulture is called; ResourceManager.GetString then uses the current UI
    /// culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;

    internal LocalizedStrings()
    {
    }

    public static global::System.Resources.ResourceManager GetResourceManager()
    {
        // The manager is built only once, on the first lookup, from the assembly that holds this
        // class.
        if ((resourceMan == null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringDecoder.GetString(1701361340), typeof(LocalizedStrings).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }

    public static global::System.Globalization.CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    public static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }

    public static string LocalizedText
    {
        get
        {
            // GetString returns null when the key is absent from the resource set and its
            // fallbacks.
            return GetResourceManager().GetString(StringDecoder.GetString(1701361335), resourceCulture);
        }
    }

    public static string OkButtonText()
    {
        return GetResourceManager().GetString(StringDecoder.GetString(1701361306), resourceCulture);
    }

    public static string AlreadyRunningMessage()
    {
        return GetResourceManager().GetString(StringDecoder.GetString(1701361289), resourceCulture);
    }

    public static string ConfigErrorMessage()
    {
        return GetResourceManager().GetString(StringDecoder.GetString(1701361388), resourceCulture);
    }

    public static string SettingFileMissingMessage()
    {
        return GetResourceManager().GetString(StringDecoder.GetString(1701361361), resourceCulture);
    }

    public static string UnexpectedErrorMessage()
    {
        return GetResourceManager().GetString(StringDecoder.GetString(1701359921), resourceCulture);
    }

}
