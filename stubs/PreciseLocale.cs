// Stand-in for the PreciseLocale plugin (device language and region): answers from the
// machine's culture.
using System.Globalization;

public static class PreciseLocale {
    public static string GetLanguage() {
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }

    public static string GetRegion() {
        string name = CultureInfo.CurrentCulture.Name;
        return name.Contains("-") ? new RegionInfo(name).TwoLetterISORegionName : "";
    }
}
