/*
 * Keeps the application settings and the current adapter list in static fields that all callers
 * share.
 */
using System.Collections.ObjectModel;
using System.Linq;

public static class NetworkAdapterContext
{
    public static AppSettings GetConfig()
    {
        return config;
    }

    public static void SetConfig(AppSettings value)
    {
        config = value;
    }

    public static ObservableCollection<NetworkAdapter> NetworkAdapters
    {
        get
        {
            return networkAdapters;
        }
        set
        {
            networkAdapters = value;
        }
    }

    public static NetworkAdapter SelectedNetworkAdapter
    {
        get
        {
            // Returns the first adapter flagged as selected, or null when none is; NetworkAdapters
            // must already be set.
            return NetworkAdapters.FirstOrDefault(a => a.IsSelected);
        }
    }

    private static AppSettings config;
    private static ObservableCollection<NetworkAdapter> networkAdapters;
}
