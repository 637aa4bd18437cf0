/*
 * Holds shared settings, here the records-per-page count for paged queries.
 */
namespace BrivoVio
{
    public class Config
    {
        //分页查询 每页显示多少条记录
        public static int PageCount = 10;
    }
}
