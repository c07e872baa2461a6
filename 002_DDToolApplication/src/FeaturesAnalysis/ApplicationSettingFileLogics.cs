/*
 * Names the two logics, percent and sigma, for application setting files.
 */
namespace DDTool.Application.FeaturesAnalysis
{
    public enum ApplicationSettingFileLogics
    {
        percent,
        sigma,
    }
}
