using System.Globalization;
using System.Resources;
using System.Diagnostics;
using System.CodeDom.Compiler;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceStrings2
{
   private static ResourceManager resourceMan;
   private static CultureInfo resourceCulture;

   internal static ResourceManager GetResourceManager()
   {
      if (ReferenceEquals(resourceMan, null))
      {
         resourceMan = new ResourceManager(StringResolver.ResolveString(-815893300), typeof(ResourceStrings2).Assembly);
      }
      return resourceMan;
   }

   internal static CultureInfo GetResourceCulture()
   {
      return resourceCulture;
   }

   internal static void SetResourceCulture(CultureInfo value)
   {
      resourceCulture = value;
   }

   internal static string GetText01()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893346), resourceCulture);
   }

   internal static string GetText02()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893386), resourceCulture);
   }

   internal static string GetText03()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893417), resourceCulture);
   }

   internal static string GetText04()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893488), resourceCulture);
   }

   internal static string GetText05()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893535), resourceCulture);
   }

   internal static string GetText06()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893585), resourceCulture);
   }

   internal static string GetText07()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893614), resourceCulture);
   }

   internal static string GetText08()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893632), resourceCulture);
   }

   internal static string GetText09()
   {
      return GetResourceManager().GetString(StringResolver.ResolveString(-815893648), resourceCulture);
   }
}
