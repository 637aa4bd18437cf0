using System.Data;

namespace LgcPUB.Delegates
{
    /// <summary>
    /// 审核自动记录日志的时候完全交个前台
    /// </summary>
    /// <param name="sysLang">需要记录为什么语言，有审核日志表控制，配置什么语言，大小写等等</param>
    /// <param name="masterRow">主表行：需要一定的包含主健并且有编码</param>
    /// <param name="masterTableInfoRow">顶级单据主表行：需要包含表名，表标题多语言，主健列表..</param>
    /// <param name="auditRow">审核日志表行。包括2条，一条审核前的一条审核后的。</param>
    /// <returns></returns>
    public delegate string CustomBackAuditLogHandle(string sysLang, DataRow masterRow, DataRow masterTableInfoRow, DataRow auditRow);
}
