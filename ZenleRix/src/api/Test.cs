namespace ZenleRix.api
{
    /// <summary>
    /// 测试服务
    /// </summary>
    public class Test : BasAPI
    {
    }
}
