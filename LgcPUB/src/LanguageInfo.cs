/*
 * Looks up display text by identifier through one static LgcPUBResourceInfo. That class wraps a
 * language-info object created with the "Logic" argument and passes each lookup to its
 * GetInfoDesc.
 */
namespace LgcPUB
{
    public static class LanguageInfo
    {
        private static LgcPUBResourceInfo objResource = new LgcPUBResourceInfo();
        public static string GetInfo(string infoID)
        {
            return objResource.GetInfo(infoID);
        }
    }

    public class LgcPUBResourceInfo
    {
        LanguageResource.EntityLibrary.GetLanguageInfo gli;
        public LgcPUBResourceInfo()
        {
            gli = LanguageResource.EntityLibrary.GetLanguageInfo.CreateInstance("Logic");
        }
        public string GetInfo(string infoID)
        {
            return gli.GetInfoDesc(infoID);
        }

    }
}
