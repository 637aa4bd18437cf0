using System.Collections.Generic;
using BrivoVio;
using BrivoVio.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BrivoVio's label dispatch (LgcLabel), which every api/WMS label call goes through: the
    /// required fields and the answer for a label no case handles, checked before any database
    /// work.
    /// </summary>
    public class BrivoVioTests
    {
        [Fact]
        public void LabelDispatchRefusesMissingCompanyAndNamesAnUnknownLabel()
        {
            List<string> list = new List<string>();
            List<string[]> rows = new List<string[]>();

            BaseModel noCompany = LgcLabel.ExcuteByLabel("", "WMS_CheckBoxPrefix", list);
            Assert.False(noCompany.IsOK);
            Assert.Equal("必填参数不能为空", noCompany.Msg);

            BaseModel r = LgcLabel.ExcuteByLabel("C01", "NoSuchLabel", list);
            Assert.False(r.IsOK);
            Assert.Equal("ExcuteByLabel:标签不存在:NoSuchLabel", r.Msg);
            Assert.Equal("SubmitTableByLabel:标签不存在:NoSuchLabel", LgcLabel.SubmitTableByLabel("C01", "NoSuchLabel", rows).Msg);
            Assert.Equal("SubmitTablesByLabel:标签不存在:NoSuchLabel", LgcLabel.SubmitTablesByLabel("C01", "NoSuchLabel", rows, rows, rows).Msg);
            Assert.Equal("GetDataSetByDataSet:标签不存在:NoSuchLabel", LgcLabel.GetDataSetByDataSet("C01", "NoSuchLabel", list, rows, rows, rows).Msg);

            BaseDataTable table = LgcLabel.GetTableByLabel("C01", "NoSuchLabel", list);
            Assert.False(table.IsOK);
            Assert.Equal("GetTableByLabel:标签不存在:NoSuchLabel", table.Msg);
            Assert.Empty(table.list);

            BaseDataSet tables = LgcLabel.GetTablesByLabel("C01", "NoSuchLabel", list);
            Assert.False(tables.IsOK);
            Assert.Equal("GetDataSetByLabel:标签不存在:NoSuchLabel", tables.Msg);
        }
    }
}
