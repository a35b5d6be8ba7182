using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Windows;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
internal sealed class ResourceStrings
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal static ResourceManager GetResourceManager()
    {
        if (ReferenceEquals(resourceMan, null))
        {
            ResourceManager manager = new ResourceManager(StringHelper.DecodeFromBase64("UmV2ZWwuQnJlZXplci5SZXNvdXJjZXM="), typeof(ResourceStrings).Assembly);
            resourceMan = manager;
        }
        return resourceMan;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static string GetResourceString1()
    {
        return GetResourceManager().GetString(StringHelper.DecodeFromBase64("QWJvdXRDb250ZW50"), resourceCulture);
    }

    internal static string GetResourceString2()
    {
        return GetResourceManager().GetString(StringHelper.DecodeFromBase64("RGlzY2xhaW1lcg=="), resourceCulture);
    }

    internal static string GetResourceString3()
    {
        return GetResourceManager().GetString(StringHelper.DecodeFromBase64("RVVMQQ=="), resourceCulture);
    }

    internal static string GetResourceString4()
    {
        return GetResourceManager().GetString(StringHelper.DecodeFromBase64("SGVscA=="), resourceCulture);
    }
}
