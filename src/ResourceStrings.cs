using System.Diagnostics;
using System.Globalization;
using System.Resources;

/// <summary>
/// Strongly typed access to the library resources
/// </summary>
[DebuggerNonUserCode]
[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class ResourceStrings
{
    private static ResourceManager resourceManager;
    private static CultureInfo resourceCulture;

    internal static ResourceManager GetResourceManager()
    {
        if (ReferenceEquals(resourceManager, null))
        {
            resourceManager = new ResourceManager(StringResolver.ResolveString(-815919532), typeof(ResourceStrings).Assembly);
        }
        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    private static string GetByKey(int keyId)
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(keyId), resourceCulture);
    }

    internal static string GetResourceString001() { return GetByKey(-815919575); }
    internal static string GetResourceString002() { return GetByKey(-815919596); }
    internal static string GetResourceString003() { return GetByKey(-815919617); }
    internal static string GetResourceString004() { return GetByKey(-815919694); }
    internal static string GetResourceString005() { return GetByKey(-815919766); }
    internal static string GetResourceString006() { return GetByKey(-815919833); }
    internal static string GetResourceString007() { return GetByKey(-815919899); }
    internal static string GetResourceString008() { return GetByKey(-815919927); }
    internal static string GetResourceString009() { return GetByKey(-815919950); }
    internal static string GetResourceString010() { return GetByKey(-815919979); }
    internal static string GetResourceString011() { return GetByKey(-815920012); }
    internal static string GetResourceString012() { return GetByKey(-815920048); }
    internal static string GetResourceString013() { return GetByKey(-815920090); }
    internal static string GetResourceString014() { return GetByKey(-815920132); }
    internal static string GetResourceString015() { return GetByKey(-815920169); }
    internal static string GetResourceString016() { return GetByKey(-815920195); }
    internal static string GetResourceString017() { return GetByKey(-815920229); }
    internal static string GetResourceString018() { return GetByKey(-815920255); }
    internal static string GetResourceString019() { return GetByKey(-815920282); }
    internal static string GetResourceString020() { return GetByKey(-815920307); }
    internal static string GetResourceString021() { return GetByKey(-815920338); }
    internal static string GetResourceString022() { return GetByKey(-815920356); }
    internal static string GetResourceString023() { return GetByKey(-815920379); }
    internal static string GetResourceString024() { return GetByKey(-815920400); }
    internal static string GetResourceString025() { return GetByKey(-815920422); }
    internal static string GetResourceString026() { return GetByKey(-815920448); }
    internal static string GetResourceString027() { return GetByKey(-815920470); }
    internal static string GetResourceString028() { return GetByKey(-815920496); }
    internal static string GetResourceString029() { return GetByKey(-815920516); }
    internal static string GetResourceString030() { return GetByKey(-815920534); }
    internal static string GetResourceString031() { return GetByKey(-815920553); }
    internal static string GetResourceString032() { return GetByKey(-815920586); }
    internal static string GetResourceString033() { return GetByKey(-815920622); }
    internal static string GetResourceString034() { return GetByKey(-815920653); }
    internal static string GetResourceString035() { return GetByKey(-815920692); }
    internal static string GetResourceString036() { return GetByKey(-815920725); }
    internal static string GetResourceString037() { return GetByKey(-815920755); }
    internal static string GetResourceString038() { return GetByKey(-815920784); }
    internal static string GetResourceString039() { return GetByKey(-815920813); }
    internal static string GetResourceString040() { return GetByKey(-815920831); }
    internal static string GetResourceString041() { return GetByKey(-815920856); }
    internal static string GetFullVersionCheckText() { return GetByKey(-815920880); }
    internal static string GetResourceString042() { return GetByKey(-815920897); }
    internal static string GetResourceString043() { return GetByKey(-815920919); }
    internal static string GetSelectGetUtcDateAsDate() { return GetByKey(-815920943); }
    internal static string GetResourceString044() { return GetByKey(-815920990); }
    internal static string GetResourceString045() { return GetByKey(-815921011); }
    internal static string GetResourceString046() { return GetByKey(-815921033); }
    internal static string GetResourceString047() { return GetByKey(-815921068); }
    internal static string GetResourceString048() { return GetByKey(-815921095); }
    internal static string GetSqlcrDb2000Sql() { return GetByKey(-815921118); }
    internal static string GetResourceString049() { return GetByKey(-815921137); }
    internal static string GetDefaultPathLog2000() { return GetByKey(-815892492); }
    internal static string GetResourceString050() { return GetByKey(-815892524); }
    internal static string GetResourceString051() { return GetByKey(-815892549); }
    internal static string GetTracefilterName() { return GetByKey(-815892566); }
    internal static string GetTracename() { return GetByKey(-815892588); }
    internal static string GetResourceString052() { return GetByKey(-815892604); }
    internal static string GetResourceString053() { return GetByKey(-815892624); }
    internal static string GetResourceString054() { return GetByKey(-815892654); }
    internal static string GetResourceString055() { return GetByKey(-815892681); }
}
