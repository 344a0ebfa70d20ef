/*
 * Holds name and version constants; Plugin's attribute uses its own instead.
 */
namespace BetterFPSLowSpecGPU;

public static class PluginInfo
{
    public const string PLUGIN_GUID = "BetterFPSLowSpecsGPU";
    public const string PLUGIN_NAME = "BetterFPSLowSpecsGPU";
    public const string PLUGIN_VERSION = "1.0.0";
}
