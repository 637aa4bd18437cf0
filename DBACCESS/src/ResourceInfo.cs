namespace DBACCESS
{
    /// <summary>
    /// 数据访问层的提示信息，从语言文件 SQLInProject 中读取
    /// </summary>
    public static class ResourceInfo
    {
        private static LanguageResource.EntityLibrary.GetLanguageInfo gli = LanguageResource.EntityLibrary.GetLanguageInfo.CreateInstance("SQLInProject");

        /// <summary>
        /// 获取请求的信息内容
        /// </summary>
        /// <param name="infoID">信息标识</param>
        /// <returns>相对应的信息内容</returns>
        public static string GetInfo(string infoID)
        {
            return gli.GetInfoDesc(infoID);
        }
    }
}
