// Stand-in for namespaces the game imports and uses nothing from (SA.Analytics, ABC, ABC.Common): one placeholder
// type each so the imports resolve.
namespace SA.Analytics
{
    public static class SAAnalyticsNamespace
    {
    }
}

namespace ABC
{
    public static class AbcNamespace
    {
    }
}

namespace ABC.Common
{
    public static class AbcCommonNamespace
    {
    }
}
