using System.Collections.Generic;
using System.Linq;
using BrivoVio;
using BrivoVio.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BrivoVio's label dispatch (LgcLabel), which every api/WMS label call goes through: the
    /// required fields and the answer for a label no case handles, checked before any database
    /// work; and the data interface of LgcComm, which no route reaches (data: tests/data/wms.sql).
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

        [Fact]
        public void DataInterfacePagesAModulesRowsAndFindsMembers()
        {
            Wms.Load();
            LgcComm comm = new LgcComm();

            // Bill masters of a module with the caller's filter, a page of one, and a bill's lines.
            BaseDataTable masters = comm.GetBillMaster("W1", "WU1", "WMS_Wave", "BillNo IN ('WV-IN1', 'WV-IN2', 'WV-XX')", 0, 0);
            Assert.Equal(2, masters.totalCount);
            Assert.Equal(new[] { "WV-IN1", "WV-IN2" }, masters.list.Skip(1).Select(row => row[2]));
            BaseDataTable page = comm.GetBaseData("W1", "DI", "WU1", "WMS_Wave", 1, 2);
            Assert.Equal(2, page.list.Count);
            Assert.Equal("2", page.list[1][0]);
            BaseDataTable lines = comm.GetBillDetail("W1", "WU1", "WMS_Wave", "WMS_WavePick", "WV-CU1", 0, 0);
            Assert.Equal(2, lines.totalCount);
            Assert.False(comm.GetBillGrandson("W1", "WU1", "WMS_Wave", "WMS_WavePick", "NoSuchModule", "WV-CU1", 0, 0).IsOK);

            BaseDataTable members = comm.GetVipInfo("W1", "WU1", "", "", "139", 0, 0);
            Assert.Equal(1, members.totalCount);
            Assert.Equal("V002", members.list[1][1]);
        }
    }
}
